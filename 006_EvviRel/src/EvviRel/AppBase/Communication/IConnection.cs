using System;
using System.IO;

namespace EvviRel.AppBase.Communication
{
	/// <summary>
	/// This interface is developed to have an abstraction
	/// from the connection. The connection should be resolved
	/// using the LightInject <see cref="LightInject"/>.
	/// </summary>
	[Obsolete("Now all is implemented in AppBase", false)]
	public interface IConnection : IDisposable
	{
		/// <summary>
		/// Sets the content type.
		/// </summary>
		/// <param name="contentType">Content type.</param>
		void SetContentType(String contentType);

		/// <summary>
		/// Sets the accept.
		/// </summary>
		/// <param name="value">Value.</param>
		void SetAccept(String value);

		/// <summary>
		/// Sets the content length.
		/// </summary>
		/// <param name="contentLength">Content length.</param>
		void SetContentLength(long contentLength);

		/// <summary>
		/// Sets the request header field. Clean the value if the parameter is null
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		void SetRequestHeaderField(String key, String value);

		/// <summary>
		/// Sets the request method.
		/// </summary>
		/// <param name="method">Method.</param>
		void SetRequestMethod(String method);

		/// <summary>
		/// Creates the compressed stream.
		/// </summary>
		/// <returns>The compressed stream.</returns>
		/// <param name="stream">Stream.</param>
		Stream CreateCompressedStream(Stream stream);

		/// <summary>
		/// Creates the decompressed stream.
		/// </summary>
		/// <returns>The decompressed stream.</returns>
		/// <param name="stream">Stream.</param>
		Stream CreateDecompressedStream(Stream stream);

		/// <summary>
		/// Gets the request stream.
		/// </summary>
		/// <returns>The request stream.</returns>
		Stream GetRequestStream();

		/// <summary>
		/// Gets the response stream.
		/// </summary>
		/// <returns>The response stream.</returns>
		Stream GetResponseStream();

		/// <summary>
		/// Gets the response status code.
		/// </summary>
		/// <returns>The response status code.</returns>
		int GetResponseStatusCode();

		/// <summary>
		/// Gets the content length of the response.
		/// </summary>
		/// <value>Content length of the response</value>
		long ResponseContentLength { get; }

		/// <summary>
		/// Gets the response content encoding.
		/// </summary>
		/// <returns>The response content encoding.</returns>
		String GetResponseContentEncoding();

		/// <summary>
		/// Gets the response content type.
		/// </summary>
		/// <returns>The response content type.</returns>
		String GetResponseContentType();

		/// <summary>
		/// Gets the response header field.
		/// </summary>
		/// <returns>The response header field.</returns>
		/// <param name="key">Key.</param>
		String GetResponseHeaderField(String key);

	}
}

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.Xml;

namespace EvviRel.AppBase.Communication.CommunicationChannel
{
	/// <summary>
	/// Communication channel interface to inject new communication techniques and protocols
	/// </summary>
	public interface ICommunicationChannel
	{
		/// <summary>
		/// Gets the content encoding.
		/// It is used on the Beanie headers to specify the decoding process
		/// </summary>
		String ContentEncoding { get; }

		/// <summary>
		/// Gets the content encoding.
        /// It is used on the Beanie headers to specify the communication protocol 
		/// </summary>
		String ContentType { get; }

		/// <summary>
		/// Encode a request making a stream with encodings defined semantically on these class 
		/// </summary>
		/// <returns>The stream.</returns>
		/// <param name="stream">Stream.</param>
		Stream EncodeStream(Stream stream);

		/// <summary>
		/// Decode the specified stream.
		/// </summary>
		/// <returns>The stream.</returns>
		/// <param name="stream">Stream.</param>
		Stream DecodeStream(Stream stream);

		/// <summary>
		/// Serialize the request.
		/// </summary>
		/// <param name="request">Request.</param>
		/// <param name="stream">Stream.</param>
		void Serialize(IBean request, Stream stream);

		/// <summary>
		/// Deserializes the stream as a Beanie body response of the communication
		/// </summary>
		/// <returns>The deserialize.</returns>
		/// <param name="stream">Stream.</param>
		IBean Deserialize(Stream stream, String schemaVersion);

		/// <summary>
		/// Deserializes the stream asynchronously.
		/// </summary>
		/// <returns>The deserialize async.</returns>
		/// <param name="ct">Ct.</param>
		/// <param name="stream">Stream.</param>
		Task<IBean> DeserializeAsync(CancellationToken ct, Stream stream, String schemaVersion);
	}
}

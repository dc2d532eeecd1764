// Stand-in for CefSharp (see Cef.cs): the base class of the program's resource handlers, which
// hand the page's bytes to the (stand-in) browser.
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace CefSharp
{
    /// <summary>
    /// Holds a response's MIME type, stream, charset name, status (200 OK from the start), length
    /// and headers. Dispose always drops the stream but disposes it only when AutoDisposeStream is
    /// set.
    /// </summary>
    public class ResourceHandler : IResourceHandler
    {
        public const string DefaultMimeType = "text/html";

        public ResourceHandler(string mimeType = DefaultMimeType, Stream stream = null, bool autoDisposeStream = false, Encoding charset = null)
        {
            MimeType = mimeType;
            Stream = stream;
            AutoDisposeStream = autoDisposeStream;
            Charset = charset?.WebName;
            StatusCode = 200;
            StatusText = "OK";
        }

        public string MimeType { get; set; }
        public Stream Stream { get; set; }
        public bool AutoDisposeStream { get; set; }
        public string Charset { get; set; }
        public int StatusCode { get; set; }
        public string StatusText { get; set; }
        public long? ResponseLength { get; set; }
        public NameValueCollection Headers { get; } = new NameValueCollection();

        public virtual CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            return CefReturnValue.Continue;
        }

        public virtual void Dispose()
        {
            if (AutoDisposeStream)
                Stream?.Dispose();
            Stream = null;
        }
    }
}

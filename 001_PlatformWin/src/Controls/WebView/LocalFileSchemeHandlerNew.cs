using System;
using System.IO;
using System.Net;
using CefSharp;
using EvviRel.AppBase.Utilities;

namespace EvviRel.AppBase.WebView.ResourceHandler
{
    /// <summary>
    /// Serves a file of this machine for the "local.mot" host: the URL path is the file path, so
    /// http://local.mot/C:/docs/a.pdf serves C:\docs\a.pdf. A missing file gives 404.
    /// </summary>
    public class LocalFileSchemeHandlerNew : CefSharp.ResourceHandler
    {
        public LocalFileSchemeHandlerNew() : base("application/octet-stream", null, true, null)
        {
        }

        public override CefReturnValue ProcessRequestAsync(IRequest request, ICallback callback)
        {
            string path = Uri.UnescapeDataString(new Uri(request.Url).AbsolutePath);
            // "/C:/docs/a.pdf" names a drive path; the slash in front of the drive is not part of it.
            if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                path = path.Substring(1);

            if (!File.Exists(path))
            {
                StatusCode = (int)HttpStatusCode.NotFound;
                StatusText = HttpStatusCode.NotFound.ToString();
                ResponseLength = 0;
                return CefReturnValue.Cancel;
            }

            Stream = new MemoryStream(File.ReadAllBytes(path));
            ResponseLength = Stream.Length;
            MimeType = EvviRel.AppBase.Utilities.MimeType.FromFileName(path);
            StatusCode = (int)HttpStatusCode.OK;
            StatusText = HttpStatusCode.OK.ToString();
            return CefReturnValue.Continue;
        }
    }
}

/*
 * Maps file names to MIME types by extension through a fixed lookup table, falling back to
 * "application/" plus the extension, with a logged warning, when the extension is unknown. The
 * Is*File checks run that full lookup and test the top-level prefix of the result, so an unknown
 * extension never counts as audio, image, video or text. The *MimeTypes properties filter the
 * table's values.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Log;

namespace EvviRel.AppBase.Utilities
{
    public class MimeType
    {
        /// <summary>
        /// Keys are lowercase extensions without the dot; jpeg and jpg share image/jpeg, so that
        /// value is listed twice in ImageMimeTypes.
        /// </summary>
        private static readonly IDictionary<string, string> MimeTypeDictionary = new Dictionary<string, string>()
        {
            { "tif", "image/tiff" },
            { "xbm", "image/x-xbitmap" },
            { "svg", "image/svg+xml" },
            { "bmp", "image/bmp" },
            { "ico", "image/x-icon" },
            { "gif", "image/gif" },
            { "png", "image/png" },
            { "jpeg", "image/jpeg" },
            { "jpg", "image/jpeg" },
            { "css", "text/css" },
            { "csv", "text/csv" },
            { "html", "text/html" },
            { "txt", "text/plain" },
            { "3gpp", "video/3gpp" },
            { "asf", "video/x-ms-asf" },
            { "avi", "video/avi" },
            { "m4v", "video/x-m4v" },
            { "mov", "video/quicktime" },
            { "mp4", "video/mp4" },
            { "mpeg", "video/mpeg" },
            { "ogv", "video/ogg" },
            { "webm", "video/webm" },
            { "weba", "audio/webm" },
            { "wmv", "video/x-ms-wmv" },
            { "ts", "video/mp2t" },
            { "kml", "application/vnd.google-earth.kml+xml" },
            { "kmz", "application/vnd.google-earth.kmz" },
            { "xml", "application/xml" },
            { "xhtml", "application/xhtml+xml" },
            { "vcf", "text/x-vCard" }
        };

        /// <summary>
        /// Null gives "". A name without a dot gives the whole name ("README" gives "README"), a
        /// trailing dot gives "", and "a.b/c" gives "b/c".
        /// </summary>
        public static string GetFileExtension(string filename)
        {
            if (filename == null)
            {
                return "";
            }
            else
            {
                // -1 when there is no dot, so the Substring below starts at 0.
                int extIdx = filename.LastIndexOf(".");

                return filename.Substring(extIdx + 1);
            }
        }

        public static string FromFileName(string filename)
        {

            string mimeType = "";
            string ext = GetFileExtension(filename);

            // The extension is lowercased only for the lookup: "PHOTO.JPG" finds image/jpeg, but
            // an unknown "x.DOCX" falls back to "application/DOCX".
            if (!MimeTypeDictionary.TryGetValue(ext.ToLowerInvariant(), out mimeType))
            {
                mimeType = "application/" + ext;

                // The message quotes the whole file name, not just the extension.
                Logger.warn(string.Concat("No MIME-type found for extension ", filename, "; using fallback type: ", mimeType, "."));
            }

            return mimeType;
        }

        public static bool IsAudioFile(string filename)
        {
            // An unknown extension also writes the fallback warning here.
            return FromFileName(filename).StartsWith("audio/");
        }

        public static IEnumerable<string> AudioMimeTypes
        {
            get
            {
               // Filtered again on each enumeration; weba is the only table entry with an audio
               // type.
               return MimeType.MimeTypeDictionary.Values.Where(mime => mime.StartsWith("audio/"));;
            }
        }

        public static bool IsImageFile(string filename)
        {
            return FromFileName(filename).StartsWith("image/");
        }

        public static IEnumerable<string> ImageMimeTypes
        {
            get
            {
                return MimeType.MimeTypeDictionary.Values.Where(mime => mime.StartsWith("image/"));;
            }
        }

        public static bool IsVideoFile(string filename)
        {
            return FromFileName(filename).StartsWith("video/");
        }

        public static IEnumerable<string> VideoMimeTypes
        {
            get
            {
                return MimeType.MimeTypeDictionary.Values.Where(mime => mime.StartsWith("video/"));;
            }
        }
        
        public static bool IsTextFile(string filename)
        {
            return FromFileName(filename).StartsWith("text/");
        }

        public static IEnumerable<string> TextMimeTypes
        {
            get
            {

            return MimeType.MimeTypeDictionary.Values.Where(mime => mime.StartsWith("text/"));;
            }
        }
    }
}

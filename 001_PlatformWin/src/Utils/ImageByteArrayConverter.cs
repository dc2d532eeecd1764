/*
 * Encodes an image to PNG in memory and returns the bytes, whatever format the image was loaded
 * from.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Platform_Win.Utils
{
    public static class ImageByteArrayConverter
    {
        /// <summary>
        /// The image as PNG bytes.
        /// </summary>
        public static byte[] ImageToByteArray(Image image)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                // ToArray copies only the bytes written, so the stream's spare buffer capacity is
                // not included.
                return ms.ToArray();
            }
        }
    }
}

/*
 * Converts between a Drawable and PNG-encoded bytes, so images can be stored or passed as plain
 * byte arrays and rebuilt later.
 */
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace EvviRel.PlatformAndroid.Utilities
{
    public class ImageByteArrayConverter
    {
        // Convert the image to a byte array.
        public static byte[] ImageToByteArray(Drawable drawable)
        {
            MemoryStream memoryStream = new MemoryStream();
            ((BitmapDrawable)drawable).Bitmap.Compress(Bitmap.CompressFormat.Png, 0, memoryStream);
            return memoryStream.ToArray();
        }

        // Convert the byte array to image.
        public static Drawable ByteArrayToDrawable(byte[] imageByteArray)
        {
            // A null array maps to a null Drawable, so callers can round-trip a missing image
            // without a special case.
            if (imageByteArray == null)
            {
                return null;
            }
            return new BitmapDrawable(BitmapFactory.DecodeByteArray(imageByteArray, 0, imageByteArray.Length));
        }
    }
}

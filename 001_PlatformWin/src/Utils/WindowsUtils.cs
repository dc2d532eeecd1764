using System;
using System.Drawing;

namespace Platform_Win.Utils
{
    public static class WindowsUtils
    {
        /// <summary>
        /// Dots per inch of the screen; 96 when the screen cannot be asked.
        /// </summary>
        public static int GetSystemDpi()
        {
            try
            {
                using (var g = Graphics.FromHwnd(IntPtr.Zero))
                    return (int)Math.Round(g.DpiX);
            }
            catch (Exception)
            {
                return 96;
            }
        }
    }
}

/*
 * Static checks that report whether the app runs in a risky environment: a rooted device, an
 * emulator, a configured HTTP proxy or a debuggable build. Each method is independent, reads only
 * system state and returns a bool, so callers can invoke them in any order.
 */
using System;
using Android.OS;
using Java.IO;
using Java.Lang;
using EvviRel.AppBase.Utils;

namespace EvviRel.PlatformAndroid.Utilities
{
    public static class FileUtils
    {
        /// <summary>
        /// Returns true at the first sign of root, running the cheap file probes before spawning a
        /// process, so the su launch below only happens when every file check came up empty.
        /// </summary>
        public static bool IsRooted()
        {
            File tmpFile = new File("/system/app/Superuser.apk");
            if (tmpFile.Exists() && tmpFile.IsDirectory)
            {
                return true;
            }
            // Each directory is probed for both an su and a busybox binary, so for example
            // "/system/xbin/su" alone is enough to return true.
            string[] checkPaths = { "/sbin/","/system/bin/","/system/xbin/","/system/sd/xbin/","/system/bin/failsafe/","/data/local/xbin/","/data/local/bin/","/bin/"};
            foreach (string path in checkPaths)
            {
                if (new File(path + "su").Exists() || new File(path + "busybox").Exists())
                {
                    return true;
                }
            }
            // A missing PATH variable yields null through the null-conditional, and the block is
            // then skipped rather than throwing.
            string[] pathsArray = JavaSystem.Getenv("PATH")?.Split(':');
            if (pathsArray != null)
            {
                foreach (string path in pathsArray)
                {
                    if (new File("/data/local/xbin/").Exists() || new File("/data/local/bin/").Exists()) // su directory
                    {
                        return true;
                    }
                }
            }
            try
            {
                // If no su binary can be started, Exec throws and the catch turns that into a
                // false result instead of an error.
                var process = Runtime.GetRuntime().Exec("su");
                DataOutputStream dos = new DataOutputStream(process.OutputStream);
                // Sending "exit" lets the spawned shell end on its own, so WaitFor does not block
                // forever waiting for input.
                dos.WriteBytes("exit\n");
                dos.Flush();
                process.WaitFor();
                // An exit code of 0 means su actually ran and exited normally.
                if (process.ExitValue() == 0)
                {
                    return true;
                }
            }
            catch (Java.Lang.Exception)
            {
            }
            return false;
        }

        public static bool IsEmulator()
        {
            // Matches build strings typical of emulator images; the last case needs both brand and
            // device to start with "generic", so a generic brand alone does not count.
            if (Build.Fingerprint.StartsWith("generic") 
                || Build.Fingerprint.StartsWith("unknown") 
                || Build.Model.Contains("google_sdk") 
                || Build.Model.Contains("Emulator") 
                || Build.Model.Contains("Android SDK built for x86") 
                || Build.Model.Contains("MODEL_PLACEHOLDER") 
                || Build.Manufacturer.Contains("Genymotion") 
                || (Build.Brand.StartsWith("generic") 
                && Build.Device.StartsWith("generic")))    
                return true;
            else
                return false;
        }
        /// <summary>
        /// Host and port are each read from the http property first, falling back to https only
        /// when the http value is null.
        /// </summary>
        public static bool IsUsingProxy()
        {
            string ipAddress = JavaSystem.GetProperty("http.proxyHost");
            if (ipAddress == null)
            {
                ipAddress = JavaSystem.GetProperty("https.proxyHost");
            }
            string port = JavaSystem.GetProperty("http.proxyPort");
            if (port == null)
            {
                port = JavaSystem.GetProperty("https.proxyPort");
            }
            // True only when both a host and a port pass the extension check, so a host without a
            // port is not reported as a proxy.
            return !ipAddress.IsNullOrEmpty() && !port.IsNullOrEmpty();
        }

        /// <summary>
        /// Tests the Debuggable bit in the application flags, which reflects how the installed
        /// package was built.
        /// </summary>
        public static bool IsDebuggable(Android.Content.Context context) {
            if((context.ApplicationInfo.Flags & Android.Content.PM.ApplicationInfoFlags.Debuggable) != 0)
            {
                return true;
            }
            return false;
        }
    }
}

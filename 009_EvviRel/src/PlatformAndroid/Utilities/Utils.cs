/*
 * Helpers for Android interop: converting between string-keyed dictionaries and Bundles, wrapping
 * a string as a Java character sequence, reading a raw resource into bytes, and checking whether
 * notifications are enabled. Only int and string values cross between dictionaries and Bundles, so
 * mixing in other types loses them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace EvviRel.PlatformAndroid.Utilities
{
    public static class Utils
    {
        #region Extension Methods

        public static Java.Lang.ICharSequence StringToICharSequence(string str)
        {
            // Converts a one-element array and takes its only item.
            return Android.Runtime.CharSequence.ArrayFromStringArray(new[] { str })[0];
        }

        /// <summary>
        /// Values that are neither int nor string are skipped without error, and existing keys in
        /// the Bundle are overwritten.
        /// </summary>
        public static void PutAll(this Bundle bundle, Dictionary<string, object> dict)
        {
            foreach (var kvp in dict)
            {
                if (kvp.Value is int)
                    bundle.PutInt(kvp.Key, (int)kvp.Value);
                else if (kvp.Value is string value)
                    bundle.PutString(kvp.Key, value);
            }
        }

        /// <summary>
        /// Same type filter as PutAll, but into a new Bundle.
        /// </summary>
        public static Bundle ToBundle(this Dictionary<string, object> dict)
        {
            var bundle = new Bundle();
            foreach (var kvp in dict)
            {
                if (kvp.Value is int)
                    bundle.PutInt(kvp.Key, (int)kvp.Value);
                else if (kvp.Value is string value)
                    bundle.PutString(kvp.Key, value);
            }
            return bundle;
        }

        public static Dictionary<string, object> ToDictionary(this Bundle bundle)
        {
            // Every Bundle key is kept, and Get turns values of other types into null, so a
            // boolean entry comes back as key → null.
            return bundle.KeySet().ToDictionary(key => key, key => Get(bundle.Get(key)));
        }

        #endregion

        private static object Get(Java.Lang.Object value)
        {
            if (value is Java.Lang.Integer)
                return (value as Java.Lang.Integer).IntValue();
            if (value is Java.Lang.String)
                return (value as Java.Lang.String).ToString();

            return null;
        }

        public static byte[] ResourceToByteArray(int resourceId)
        {
            using (Java.IO.ByteArrayOutputStream byteStream = new Java.IO.ByteArrayOutputStream())
            {
                // Requires MainActivity.Context to be set before this is called.
                using (Stream inputStream = MainActivity.Context.Resources.OpenRawResource(resourceId))
                {
                    byte[] buffer = new byte[1024];
                    int readBytes;
                    // Copies in 1024-byte chunks until Read returns 0. For example, a 2500-byte
                    // resource takes reads of 1024, 1024 and 452.
                    while ((readBytes = inputStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byteStream.Write(buffer, 0, readBytes);
                    }
                }
                return byteStream.ToByteArray();
            }
        }

        public static bool IsNotificationChannelEnabled(Context context, string channelId)
        {
            // Channels exist only from Android O. Below that, only the app-wide setting is checked
            // and channelId is ignored.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                if (String.IsNullOrEmpty(channelId))
                    return false;
                var channel = ((NotificationManager)context.GetSystemService(Context.NotificationService))
                       .GetNotificationChannel(channelId);
                // A missing channel or one set to importance None counts as disabled.
                return channel != null && channel.Importance != NotificationImportance.None;
            }
            else
            {
                return AndroidX.Core.App.NotificationManagerCompat.From(context).AreNotificationsEnabled();
            }
        }
    }
}

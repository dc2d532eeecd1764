/*
 * Keeps one static map from string keys to integer ids, which SetUpIcon fills and GetResourceIcon
 * and GetAvailableIcons read.
 */
using System.Collections.Generic;

namespace EvviRel.PlatformAndroid
{
    public class AIconProvider
    {
        static Dictionary<string, int> map = new Dictionary<string, int>();

        public static void SetUpIcon(string key, int resourceId)
        {
            // Removing first lets a repeated key replace its id, since Add would throw.
            if (map.ContainsKey(key))
                map.Remove(key);

            map.Add(key, resourceId);
        }

        public static int GetResourceIcon(string key)
        {
            // A null key yields 0, while an unregistered key yields -1.
            if (key == null)
                return 0;

            int resourceId = -1;
            if (map.TryGetValue(key, out resourceId))
                return resourceId;

            return -1;
        }

        public static IEnumerable<string> GetAvailableIcons()
        {
            // This is a live view of the keys, so later SetUpIcon calls show up in it.
            return map.Keys;
        }
    }
}

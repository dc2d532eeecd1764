/*
 * Wraps a string array; Any is false when it is null or empty.
 */
using System.Linq;

namespace MOT.Query.Types
{
    public class T_STRINGARRAY
    {
        public string[] Data { get; set; }

        public bool Any()
        {
            return Data != null && Data.Any();
        }
    }
}

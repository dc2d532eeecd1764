/*
 * Wraps a string array that the count constructor presizes; SetClob does nothing while Data is
 * null, and an index outside the array throws.
 */
using System.Linq;

namespace MOT.Query.Types
{
    public class T_CLOBARRAY
    {
        public T_CLOBARRAY()
        {
        }

        public T_CLOBARRAY(int count)
        {
            Data = new string[count];
        }

        public string[] Data { get; set; }

        public bool Any()
        {
            return Data != null && Data.Any();
        }

        public void SetClob(int index, string value)
        {
            if (Data == null)
                return;
            Data[index] = value;
        }
    }
}

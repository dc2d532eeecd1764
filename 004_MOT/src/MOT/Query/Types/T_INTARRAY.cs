/*
 * Wraps an int array. Print writes each element followed by ", " inside brackets, so {4,5} prints
 * "[4, 5, ]", and gives "empty" for null; Any is false for null or empty data.
 */
using System.Linq;

namespace MOT.Query.Types
{
    public class T_INTARRAY
    {
        public int[] Data { get; set; }

        public string Print()
        {
            string str = "[";
            if (Data == null)
            {
                return "empty";
            }
            for (int index = 0; index < Data.Length; index++)
            {
                str = str + Data[index].ToString() + ", ";
            }
            str = str + "]";
            return str;
        }

        public bool Any()
        {
            return Data != null && Data.Any();
        }
    }
}

/*
 * Fixed strings for personal texts: the general group name, the code prefix for list entries, and
 * the suffix of the add/edit entry.
 */
namespace MOT.Helpers
{
    public class MLPersonalTextConstants
    {
        public static readonly string GROUPNAME_GENERAL = "GENERAL";

        public static readonly string LOV_PREFIX = "pt_";


        public MLPersonalTextConstants()
        {
        }
        public static readonly string ADD_EDIT_PERSONAL_TEXT = "add/edit";
    }
}

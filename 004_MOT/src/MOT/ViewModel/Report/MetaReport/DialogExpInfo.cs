
/*
 * Plain data holder pairing a condition result with a dialog's name, unique name, and text and
 * integer parameters.
 */
namespace MOT.ViewModel.Report.MetaReport
{
    public class DialogExpInfo {
        
        public bool ConditionTrue { get; set; }
        public string DialogName { get; set; }
        public string DialogParameter { get; set; }
        public int DialogIntParameter { get; set; }
        public string DialogUniqueName { get; set; }
    };
}

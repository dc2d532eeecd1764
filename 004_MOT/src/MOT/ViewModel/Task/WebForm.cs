/*
 * Holds one web form's type and subtype strings, its name, label and indicator, and its form
 * instance object.
 */
using System;
using MOT.Communication.Datatypes.Form;

namespace MOT.ViewModel.Task
{
    public class WebForm
    {
        public string Type { get; set; }
        public string SubType { get; set; }
        public string FormName { get; set; }
        public string FormLabel { get; set; }
        public string FormIndicator { get; set; }
        public MFormIns FormInstance { get; set; }
    }
}

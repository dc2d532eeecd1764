/*
 * A date field with all its behaviour taken from UIDateTimeField.
 */
using MOT.Communication.Datatypes.Form;

namespace MOT.ViewModel.Forms.Components
{
    public class UIDateField : UIDateTimeField 
    {
        public UIDateField() { }
    }
}

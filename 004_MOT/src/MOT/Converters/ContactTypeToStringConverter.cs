using System.Linq;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;

namespace MOT.Converters
{
    /// <summary>
    /// Turns the type of a contact into its label: the text of the contact type's entry in the
    /// TASK_CONTACT_TYPE list of values. Takes a contact, or the type code itself; a code that
    /// the list doesn't hold is shown as it is.
    /// </summary>
    public class ContactTypeToStringConverter
    {
        public string Convert(object value)
        {
            object code = value;
            if (value is MTaskContact taskContact)
                code = taskContact.ContactType;
            else if (value is MRegionContactInfo regionContact)
                code = regionContact.ContactType;

            string key = code?.ToString();
            if (string.IsNullOrEmpty(key))
                return "";

            var entry = MLApplication.MLInstance.LOVManager.GetLov("TASK_CONTACT_TYPE", "TASK_CONTACT_TYPE")?
                .FirstOrDefault(l => l.Code == key);
            return entry?.Text ?? key;
        }
    }
}

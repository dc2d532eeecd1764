using System.Linq;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;

namespace MOT.Extensions
{
    public static class MFormExtension
    {
        /// <summary>
        /// Returns the first non-null submit value found for the field name, searching screens in
        /// order.
        /// </summary>
        public static string GetFieldValue(this IForm self, string name)
        {
            if (self.Screens == null)
                return null;

            foreach (var screen in self.Screens)
            {
                // A null Fields list counts as empty, but a null Tables entry or screen would
                // throw.
                var f = screen.Fields.OrEmptyIfNull().FirstOrDefault(field => field.FieldName == name);
                if (f?.SubmitValue != null)
                    return f.SubmitValue.ToString();
            }

            return null;
        }

        /// <summary>
        /// Returns true if the screen is Empty, or if we cannot have Screens.
        /// That means that it's empty if we have no tables empty
        /// OR if all the fields and cached columns are hidden!
        /// </summary>
        public static bool ScreenIsEmptyOrAllHiddenFields(this IFormScreen self)
        {
            // A screen counts as empty only when both its fields and all table columns are missing
            // or hidden.
            if (self == null) return true;
            if (self.Fields.IsNullOrEmpty() || self.Fields.All(e => e.Hidden))
            {
                if (self.Tables.IsNullOrEmpty() || self.Tables.All(t => t.Columns.All(e => e.Hidden)))
                {
                    return true;
                }
            }
            return false;
        }
    }



}

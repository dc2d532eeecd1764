/*
 * Builds a field from just a name and a value by wrapping them in a new configuration entry,
 * marked validated at once. Its value is always that default.
 */
using MOT.Communication.Datatypes.Metareport.Configuration;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
    /// <summary>
    /// This class makes it easier to create MetaReportFields for Dialogs.
    /// </summary>
    public class DummyFiled : MetaReportFieldBase
    {
        public DummyFiled(string name, string value)
        {
            var field = new MMetaReportField
            {
                Name = name,
                DefaultValue = value
            };
            SetMMetaReportField(field);
            Validated = true;
        }

        public override string GetFieldValue()
        {
            return MMetaReportField.DefaultValue;
        }
    }
}

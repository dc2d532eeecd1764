/*
 * Extends the base scanner settings with two predefined suffixes: a literal "#" and a real tab
 * character, which is listed as "<Tab>".
 */
using MOT.Communication.Datatypes.Lov;
using MOT.ViewModel.InventoryCounting;

namespace LordaTia.ViewModel
{
    public class EvveTraBarcodeScannerConfig : BarcodeScannerConfig
    {
        public EvveTraBarcodeScannerConfig()
        {
            // AddRange appends these entries after any that the base constructor placed in the
            // list.
            PredefinedSuffix.AddRange(new[]
            {
                new MLOVEntry {Text = "#", Code = "#"},
                new MLOVEntry {Text = "<Tab>", Code = "\t"}
            });
        }
    }
}

using System.Globalization;
using System.Threading;
using EvveTra;
using Xunit;

namespace Tests.EvveTra
{
    public class ReportPriceComputationTests
    {
        // The customer layer's price rule, as the report and offer screens call it: report values
        // are read in invariant culture whatever the device's culture (unreadable text counts as
        // 0), VAT is added to or taken off a price in percent, and every amount is rounded to
        // cents with midpoints away from zero.
        [Fact]
        public void ReportAmountsAreReadInvariantlyAndVatIsAddedAndRemovedToTheCent()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1234.50m, ComputingUtility.reportConvertDecimalValue("1234.50"));
                Assert.Equal(0m, ComputingUtility.reportConvertDecimalValue("12,5 EUR"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(12.50m, ComputingUtility.GetGrossPrice(10.00m, 25m));
            Assert.Equal(10.00m, ComputingUtility.GetNetPrice(12.50m, 25m));
            Assert.Equal(24.20m, ComputingUtility.GetGrossPrice(20m, 21m));
            Assert.Equal(16.53m, ComputingUtility.GetNetPrice(20m, 21m));
            Assert.Equal(0.63m, ComputingUtility.GetGrossPrice(0.50m, 25m));
            Assert.Equal(-0.13m, ComputingUtility.DoApproximation(-0.125m));
        }
    }
}

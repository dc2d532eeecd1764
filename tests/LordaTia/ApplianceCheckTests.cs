using System;
using LordaTia.Manager;
using Xunit;

namespace Tests.LordaTia
{
    public class ApplianceCheckTests
    {
        // The service report marks the appliance data "ok" or "nok" by these rules: a model number
        // is a Whirlpool 12NC (85/86 and ten digits) or a Beko number (7 and nine digits); a serial
        // is 8, 9 or 12 digits, and the placeholders 220/230/240 pass only when purchase and call
        // lie two years (730 days) or more apart, or a date is missing; the purchase must come
        // before the call; an industrial code is empty or 11-12 letters and digits.
        [Fact]
        public void ReportAcceptsOnlyWellFormedApplianceData()
        {
            Assert.True(ApplianceMasterUtility.CheckModelNumber("859991234567"));
            Assert.True(ApplianceMasterUtility.CheckModelNumber("7123456789"));
            Assert.False(ApplianceMasterUtility.CheckModelNumber("841234567890"));
            Assert.False(ApplianceMasterUtility.CheckModelNumber("71234567890"));
            Assert.False(ApplianceMasterUtility.CheckModelNumber(null));
            Assert.True(ApplianceMasterUtility.CheckModelNumber(null, false));

            var call = new DateTime(2026, 6, 1);
            var recent = call.AddDays(-729);
            var old = call.AddDays(-730);
            Assert.True(ApplianceMasterUtility.CheckSerialNumber("12345678", recent, call));
            Assert.True(ApplianceMasterUtility.CheckSerialNumber("123456789012", recent, call));
            Assert.False(ApplianceMasterUtility.CheckSerialNumber("1234567890", old, call));
            Assert.False(ApplianceMasterUtility.CheckSerialNumber("230", recent, call));
            Assert.True(ApplianceMasterUtility.CheckSerialNumber("230", old, call));
            Assert.True(ApplianceMasterUtility.CheckSerialNumber("240", null, call));
            Assert.False(ApplianceMasterUtility.CheckSerialNumber(null, recent, call));

            Assert.True(ApplianceMasterUtility.CheckPurchaseDateWrtSerialNumber(recent, call));
            Assert.False(ApplianceMasterUtility.CheckPurchaseDateWrtSerialNumber(call.AddDays(1), call));
            Assert.False(ApplianceMasterUtility.CheckPurchaseDateWrtSerialNumber(null, call));

            Assert.True(ApplianceMasterUtility.CheckIndustrialCode(""));
            Assert.True(ApplianceMasterUtility.CheckIndustrialCode("AB123456789"));
            Assert.False(ApplianceMasterUtility.CheckIndustrialCode("AB-23456789"));
        }
    }
}

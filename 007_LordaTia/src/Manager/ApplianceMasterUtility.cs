/*
 * Static checks on task data. The brand checks read a comma-separated list from ParametersStorage
 * and look for the task's ApplianceBrandCode in it. The model, serial, purchase-date and
 * industrial-code checks use only their arguments and are mostly anchored regular expressions. In
 * the regex-based model and serial checks, mandatory only decides the result for a null value; any
 * non-null value is always tested against its pattern.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using MOT.Storage;
using EvveTra.Communication.Datatypes.Task;
using static System.Math;
using static EvviRel.AppBase.Utils.Extentions;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace LordaTia.Manager;

internal class ApplianceMasterUtility
{
    /// <summary>
    /// The parameter is read again on every call, so a changed list takes effect on the next check.
    /// </summary>
    static readonly string BekoApplianceListParamName = "BEKO_APPLIANCE_LIST";

    public static bool isBeko(MWCTaskSe task)
    {
        // A missing parameter becomes an empty string before the split. Entries are trimmed, so
        // "A, B" gives A and B. List.Contains compares exactly and is case-sensitive.
        var list = ((ParametersStorage.Instance.Get(BekoApplianceListParamName) ?? "").Split(','))
            .Select(s => s.Trim()).ToList();
        return list.Contains(task.ApplianceBrandCode);
    }

    static readonly string JaldabexApplianceListParamName = "JALDABEX_APPLIANCE_LIST";

    /// <summary>
    /// Same rule as isBeko, on the JALDABEX_APPLIANCE_LIST brand list.
    /// </summary>
    public static bool isJaldabex(MWCTaskSe task)
    {
        var list = ((ParametersStorage.Instance.Get(JaldabexApplianceListParamName) ?? "").Split(','))
            .Select(s => s.Trim()).ToList();
        return list.Contains(task.ApplianceBrandCode);
    }

    public static bool CheckModel(string model, bool mandatory = true) => !model.IsNullOrEmpty();

    /// <summary>
    /// The pattern needs 12 digits: an 8, then a 5 or 6, then ten more digits. For example,
    /// 859012345678 passes and 870123456789 fails.
    /// </summary>
    public static bool CheckModelNumerForWhirlpool(string modelNr, bool mandatory = true) =>
        modelNr == null ? !mandatory :
        Regex.IsMatch(modelNr, @"^8[56][0-9]{10}$", RegexOptions.Singleline);

    /// <summary>
    /// The pattern needs ten characters: a leading 7 and nine digits, such as 7123456789.
    /// </summary>
    public static bool CheckModelNumerForBeko(string modelNr, bool mandatory = true) =>
        modelNr == null ? !mandatory :
        Regex.IsMatch(modelNr, @"^7[0-9]{9}$", RegexOptions.Singleline);
    
    /// <summary>
    /// A value passes if either pattern matches. With mandatory false, a null passes through the
    /// first check alone; with mandatory true, a null fails both checks.
    /// </summary>
    public static bool CheckModelNumber(string modelNr, bool mandatory = true) =>
        CheckModelNumerForWhirlpool(modelNr, mandatory) || CheckModelNumerForBeko(modelNr, mandatory);

    // Check with call date
    public static bool CheckSerialNumber(string serialNr, DateTime? purchaseDate = null, DateTime? callDate = null, bool mandatory = true)
    {
        if (serialNr == null)
            return !mandatory;
        // Both dates are logged at warn level on every non-null call, before any pattern is
        // tested.
        Logger.warn($"************** Purchase date: {purchaseDate}");
        Logger.warn($"************** Call date: {callDate}");
        if (purchaseDate != null && callDate != null)
        {
            // The day count is signed (purchase minus call), so Abs treats either order the same
            // way. A 366-day gap is under 730 and takes the strict pattern below.
            var days = (purchaseDate - callDate)?.TotalDays;
            
            // A gap of 730 days or more also accepts the three-character values 220, 230 and 240.
            // A shorter gap allows only 8, 9 or 12 digits.
            if (Abs(days!.Value) >= 730)
                return Regex.IsMatch(serialNr, @"^(?:[0-9]{8,9}|[0-9]{12}|220|230|240)$", RegexOptions.Singleline);
            return Regex.IsMatch(serialNr, @"^(?:[0-9]{8,9}|[0-9]{12})$", RegexOptions.Singleline);
        }

        // Without both dates, the wider pattern applies, the same as for a long gap.
        return Regex.IsMatch(serialNr, @"^(?:[0-9]{8,9}|[0-9]{12}|220|230|240)$", RegexOptions.Singleline);
    }

    public static bool CheckPurchaseDateWrtSerialNumber(DateTime? purchaseDate = null, DateTime? callDate = null)
    {
        // Returns false unless both dates are present. Otherwise it is true only when the purchase
        // date comes before the call date according to DateTimeUtils.Before.
        return !callDate.HasValue || !purchaseDate.HasValue
            ? false
            : DateTimeUtils.Before(purchaseDate.Value, callDate.Value);
    }

    public static bool CheckPurchaseDate(DateTime? purchaseDate, bool mandatory = true, string contractNr = null,
        DateTime? callDate = null)
    {
        // If either date is missing, the result is !mandatory. With both dates and mandatory true,
        // a non-empty contract number is also needed, or the result is false. When that passes,
        // the purchase date must lie after the fixed lower bound and before the call date.
        return (!callDate.HasValue || !purchaseDate.HasValue) ? !mandatory :
            !mandatory || !contractNr.IsNullOrEmpty()
                ? DateTimeUtils.After(purchaseDate.Value, new DateTime(1900, 1, 1)) &&
                  DateTimeUtils.Before(purchaseDate.Value, callDate.Value)
                : false;
    }

    /// <summary>
    /// Null or empty is accepted. Anything else must be 11 or 12 ASCII letters or digits.
    /// </summary>
    public static bool CheckIndustrialCode(string industrialCode) =>
        string.IsNullOrEmpty(industrialCode) ||
        Regex.IsMatch(industrialCode, @"^[A-Za-z0-9]{11,12}$", RegexOptions.Singleline);
}

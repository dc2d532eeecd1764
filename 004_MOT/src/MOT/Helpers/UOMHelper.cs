/*
 * Builds an in-memory catalogue of units of measure from the "UOM" list of values and offers
 * lookups, conversions and display formatting on it. A lazily created singleton runs Init, which
 * turns each list entry into a UOM, keyed both by numeric id and by external id. Each entry also
 * yields SubUOM entries for its base symbol and up to two alternative symbols, each with its own
 * factor. The static helpers all read that singleton, so the first call to any of them triggers
 * loading. Conversions scale amounts by the SubUOM factors, and FormatQuantity picks whichever
 * symbol gives the shortest readable number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;

namespace MOT.Helpers
{
    public class UOMHelper
    {
        static UOMHelper _instance;

        public static UOMHelper Instance
        {
            get
            {
                // The instance is cached before Init runs and kept even when Init throws; the
                // error is only logged and Init is not retried, so the collections may be partly
                // filled, or still null if the list lookup itself throws.
                if (_instance == null)
                {
                    _instance = new UOMHelper();
                    try
                    {
                        _instance.Init();
                    }
                    catch (Exception e)
                    {
                        Logger.error(e);
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Every selectable unit variant, including the alternative symbols and, at index 0, a
        /// placeholder entry that has only Text set.
        /// </summary>
        public List<SubUOM> SubUOMs { get; private set; }
        public List<UOM> UOMs { get; private set; }
        /// <summary>
        /// Both maps hold the same UOM objects, added together, one per numeric id.
        /// </summary>
        public Dictionary<int, UOM> UOMsMapById { get; private set; }
        public Dictionary<string, UOM> UOMsMapByExtId { get; private set; }

        protected UOMHelper()
        {
        }

        public void Init()
        {
            var lov = MLApplication.MLInstance.LOVManager?.GetLov("UOM", "UOM");

            // Init replaces all four collections, so calling it again rebuilds the catalogue from
            // the current list.
            SubUOMs = new List<SubUOM>();
            UOMs = new List<UOM>();
            UOMsMapById = new Dictionary<int, UOM>();
            UOMsMapByExtId = new Dictionary<string, UOM>();

            foreach (var e in lov.OrEmptyIfNull())
            {
                // Code holds the external id and the numeric id separated by '-', e.g. "AB-3"
                // gives externalId "AB" and uomId 3; int.Parse throws on a non-numeric id. Text
                // holds dimension and symbol the same way.
                var l = e.Code.Split('-');
                var t = e.Text?.Split('-');

                string dimension = t?[0];
                string symbol = t?[1];
                string externalId = l[0];
                int uomId = int.Parse(l[1]);

                if (e.Additionalinfo != null)
                {
                    // The factor may use ',' or '.' and may lack a leading zero: ",5" becomes
                    // "0,5", then "0.5", and is parsed with the invariant culture to 0.5. A
                    // missing value means factor 1.
                    if (e.Additionalinfo.StartsWith(".") || e.Additionalinfo.StartsWith(","))
                        e.Additionalinfo = e.Additionalinfo.Insert(0, "0");
                }
                if (e.Additionalinfo != null) e.Additionalinfo = e.Additionalinfo.Replace(',', '.');

                double factor = e.Additionalinfo == null ? 1.0 : double.Parse(e.Additionalinfo, CultureInfo.InvariantCulture);
                var s = new SubUOM
                {
                    Dimension = dimension,
                    Symbol = symbol,
                    ExternalId = externalId,
                    UOMId = uomId,
                    Factor = factor,
                    Text = symbol,
                    Key = externalId + "-" + symbol,
                };
                SubUOMs.Add(s);

                SubUOM alt = null;
                SubUOM alt2 = null;

                if (e.SubLOVList != null)
                {
                    // Only the first two sub-entries are used: index 0 becomes the first
                    // alternative and index 1 the second, and the break ignores the rest.
                    for (int i = 0; i < e.SubLOVList.Count; i++)
                    {
                        if (i == 0)
                        {
                            string symbol0 = e.SubLOVList[i].Text.Split('-')[1];
                            // Sub-entry factors have surrounding single quotes stripped and a
                            // leading '.' prefixed with '0', but commas are not converted, unlike
                            // the base factor.
                            if (e.SubLOVList[i].Additionalinfo != null && e.SubLOVList[i].Additionalinfo.Contains("'"))
                                e.SubLOVList[i].Additionalinfo = e.SubLOVList[i].Additionalinfo.Trim('\'');
                            if (e.SubLOVList[i].Additionalinfo != null && e.SubLOVList[i].Additionalinfo.StartsWith("."))
                                e.SubLOVList[i].Additionalinfo = e.SubLOVList[i].Additionalinfo.Insert(0, "0");
                            double factor0 = e.SubLOVList[i].Additionalinfo == null ? 1.0 : double.Parse(e.SubLOVList[i].Additionalinfo, CultureInfo.InvariantCulture);
                            alt = new SubUOM
                            {
                                Dimension = dimension,
                                Symbol = symbol0,
                                ExternalId = externalId,
                                UOMId = uomId,
                                Factor = factor0,
                                Text = symbol0,
                                Key = externalId + "-" + symbol0,
                            };
                            SubUOMs.Add(alt);
                        }
                        else if (i == 1)
                        {
                            string symbol1 = e.SubLOVList[i].Text.Split('-')[1];
                            if (e.SubLOVList[i].Additionalinfo != null && e.SubLOVList[i].Additionalinfo.Contains("'"))
                                e.SubLOVList[i].Additionalinfo = e.SubLOVList[i].Additionalinfo.Trim('\'');
                            if (e.SubLOVList[i].Additionalinfo != null && e.SubLOVList[i].Additionalinfo.StartsWith("."))
                                e.SubLOVList[i].Additionalinfo = e.SubLOVList[i].Additionalinfo.Insert(0, "0");
                            double factor1 = e.SubLOVList[i].Additionalinfo == null ? 1.0 : double.Parse(e.SubLOVList[i].Additionalinfo, CultureInfo.InvariantCulture);
                            alt2 = new SubUOM
                            {
                                Dimension = dimension,
                                Symbol = symbol1,
                                ExternalId = externalId,
                                UOMId = uomId,
                                Factor = factor1,
                                Text = symbol1,
                                Key = externalId + "-" + symbol1,
                            };
                            SubUOMs.Add(alt2);
                        }
                        else
                            break;
                    }
                }


                UOM uom = null;
                // Only the first entry for a uomId creates the UOM and sets its base factor and
                // symbol; a later entry with the same id reuses it and can only overwrite the
                // alternative symbols. Dictionary.Add throws if a new id arrives with an external
                // id already mapped, which ends Init and is logged by Instance.
                if (!UOMsMapById.TryGetValue(uomId, out uom))
                {
                    uom = new UOM
                    {
                        Id = uomId,
                        ExternalId = externalId,
                        Factor = s.Factor,
                        Symbol = s.Symbol,
                        Dimension = s.Dimension,
                    };
                    UOMsMapById.Add(uomId, uom);
                    UOMsMapByExtId.Add(externalId, uom);
                }

                if (alt != null)
                {
                    uom.AltFactor = alt.Factor;
                    uom.AltSymbol = alt.Symbol;
                }

                if (alt2 != null)
                {
                    uom.Alt2Factor = alt2.Factor;
                    uom.Alt2Symbol = alt2.Symbol;
                }
            }

            SubUOMs.OrderBy(x => x.ExternalId).ThenBy(x => x.Factor);

            // A translated placeholder is put at index 0; it has no ExternalId, symbol or factor,
            // so FilterUOMLov drops it while GetSubUOMsByExternalId(null) returns it.
            SubUOMs.Insert(0, new SubUOM() { Text = MApplication.Translate("Default_Select_Entry", "Select entry") });
        }

        public static UOM GetUnitOfMeasuresByExternalId(string extId)
        {
            // Dictionary lookups throw on a null key, so null is answered before the lookup.
            if (extId == null)
                return null;

            UOM uom;
            if (Instance.UOMsMapByExtId.TryGetValue(extId, out uom))
                return uom;

            return null;
        }

        public static UOM GetUnitOfMeasuresById(int id)
        {
            UOM uom;
            if (Instance.UOMsMapById.TryGetValue(id, out uom))
                return uom;

            return null;
        }

        /// <summary>
        /// Returns null for an unknown id; otherwise every UOM whose Dimension matches, including
        /// the one asked for.
        /// </summary>
        public static List<UOM> GetUnitsOfMeasureWhitSameDimensionById(int id)
        {
            if (!Instance.UOMsMapById.TryGetValue(id, out var res))
                return null;

            return Instance.UOMsMapById.Where(u => u.Value.Dimension == res.Dimension).Select(sameDimensionUoM => sameDimensionUoM.Value).ToList();
        }

        public static ObservableRangeCollection<SubUOM> FilterUOMLov(ObservableRangeCollection<SubUOM> uomLov)
        {
            // Items with these external ids, and any item without an external id, are left out of
            // the returned new collection; the input collection is not changed.
            var uomsExtIdsToDiscard = new[] { "CHF", "%", "DY", "HR", "T2", "KM" };

            var newList = new ObservableRangeCollection<SubUOM>();
            foreach (var item in uomLov)
            {
                if (item.ExternalId != null && !uomsExtIdsToDiscard.Contains(item.ExternalId))
                    newList.Add(item);
            }

            return newList;
        }

        public static List<SubUOM> GetSubUOMsByExternalId(string extId)
        {
            return Instance.SubUOMs.FindAll(s => s.ExternalId == extId);
        }

        /// <summary>
        /// Takes the first SubUOM with this symbol across all external ids. A null symbol gives 1,
        /// an unknown one is logged and gives 0, and a found factor is clamped into [0, 1], e.g.
        /// 1000 becomes 1 and -2 becomes 0.
        /// </summary>
        public static double GetFactorBySymbol(string symbol)
        {
            if (symbol == null) return 1;

            var uom = Instance.SubUOMs.FirstOrDefault(s => s.Symbol == symbol);
            if (uom == null)
            {
                Logger.error("UOM HELPER GetFactorBySymbol >>>>>> Not Found!!!!");
                return 0; 
            }

            var factor = uom.Factor;
            if (factor > 1) factor = 1;
            if (factor < 0) factor = 0;
            return factor;
        }

        /// <summary>
        /// Returns the symbol and the value to show for quantity q given in the base unit of
        /// externalId; an unknown unit returns q with an empty symbol.
        /// </summary>
        public static KeyValuePair<string, double> FormatQuantity(double q, string externalId)
        {
            var uom = GetUnitOfMeasuresByExternalId(externalId);
            if (uom == null) return new KeyValuePair<string, double>("", q);

            //fix zero quantity
            if (q == 0) return new KeyValuePair<string, double>("", 0);

            // Converting to decimal and formatting with at most nine decimals and a '.' separator
            // gives text whose length is used to compare the candidates.
            decimal dq = (decimal)q;
            var nfi = new NumberFormatInfo() { NumberDecimalSeparator = "." };
            string sq = dq.ToString("#########0.#########", nfi);
            string ssymbol = uom.Symbol;

            // An alternative replaces the current choice only when its converted value is at least
            // 1 and its text is shorter. Alt2 is tried first and Alt is compared against the
            // result, so Alt wins only when shorter than both. Example: q 0.25 with AltFactor 1000
            // gives "250" (3 chars) against "0.25" (4), so AltSymbol and 250 are returned; q 0.5
            // gives "500" against "0.5", equal length, so the base unit stays.
            if (uom.Alt2Factor != null)
            {
                decimal dqalt2 = (decimal)(uom.Alt2Factor.Value * (double)dq);
                string sqalt2 = dqalt2.ToString("#########0.#########", nfi);
                if (dqalt2 >= 1 && sqalt2.Length < sq.Length)
                {
                    sq = sqalt2;
                    ssymbol = uom.Alt2Symbol;
                }
            }

            if (uom.AltFactor != null)
            {
                decimal dqalt = (decimal)(uom.AltFactor.Value * (double)dq);
                string sqalt = dqalt.ToString("#########0.#########", nfi);

                if (dqalt >= 1 && sqalt.Length < sq.Length)
                {
                    sq = sqalt;
                    ssymbol = uom.AltSymbol;
                }
            }

            // The chosen text is parsed back with the invariant culture, so the returned number
            // carries at most nine decimals.
            double dsq = Convert.ToDouble(sq, CultureInfo.InvariantCulture);

            return new KeyValuePair<string, double>(ssymbol, dsq);
        }

        /// <summary>
        /// Converts an amount between two symbols of the same unit by dividing by the source factor
        /// and multiplying by the target factor, rounded to four decimals. Null symbols mean the
        /// base symbol. An unknown unit, equal symbols or a symbol not found under extId return the
        /// amount only rounded. Example: 2500 with source factor 1000 and target factor 1 gives
        /// 2.5.
        /// </summary>
        public static double TranslateAmount(double srcamount, string srcsymbol, string dstsymbol, string extId)
        {
            var uom = GetUnitOfMeasuresByExternalId(extId);
            if (uom == null) return Math.Round(srcamount, 4);

            srcsymbol = srcsymbol ?? uom.Symbol;
            dstsymbol = dstsymbol ?? uom.Symbol;

            if (srcsymbol == dstsymbol) return Math.Round(srcamount, 4);

            var srcSubUOM = Instance.SubUOMs.FirstOrDefault(s => s.ExternalId == extId && s.Symbol == srcsymbol);
            var dstSubUOM = Instance.SubUOMs.FirstOrDefault(s => s.ExternalId == extId && s.Symbol == dstsymbol);

            if (srcSubUOM == null || dstSubUOM == null) return Math.Round(srcamount, 4);

            return Math.Round((srcamount / srcSubUOM.Factor) * dstSubUOM.Factor, 4);
        }

        /// <summary>
        /// Adds two amounts given in possibly different symbols and returns the sum in the units of
        /// symb1. Factors come from GetFactorBySymbol, so they lie in [0, 1], and 0 marks an
        /// unknown symbol.
        /// </summary>
        public static double SumAmountWithDifferentFactor(double amount1, string symb1, double amount2, string symb2)
        {
            double factor1 = GetFactorBySymbol(symb1);
            double factor2 = GetFactorBySymbol(symb2);

            // Controls if denominator is not equal to zero
            if (factor1 * factor2 <= 0) return 0;

            // Each amount is divided by its factor and rounded to a whole number by
            // Convert.ToInt32, which rounds to the nearest value with ties to even and throws
            // OverflowException beyond the int range; the sum is then scaled by factor1. Example:
            // 1.5 with factor 0.001 gives 1500, 200 with factor 1 gives 200, and 1700 × 0.001 =
            // 1.7.
            double result = Math.Round((Convert.ToInt32(amount1 * Math.Pow(factor1, -1)) + Convert.ToInt32(amount2 * Math.Pow(factor2, -1))) * factor1, 4);

            return result;
        }
    }

    /// <summary>
    /// One selectable unit variant: the base symbol or an alternative symbol of a UOM, sharing its
    /// dimension and ids; Factor is the variant's own scale.
    /// </summary>
    public class SubUOM
    {
        public string Dimension { get; set; }
        public string Symbol { get; set; }
        public int UOMId { get; set; }
        public string ExternalId { get; set; }
        public double Factor { get; set; }
        public string Text { get; set; }
        public string Key { get; set; }
    }

    /// <summary>
    /// One unit per numeric id, carrying its base factor and symbol and up to two alternatives,
    /// whose factors stay null when the list entry has no such sub-entry.
    /// </summary>
    public class UOM
    {
        public int Id { get; set; }
        public string ExternalId { get; set; }
        public string Dimension { get; set; }
        public string Symbol { get; set; }
        public double Factor { get; set; }
        public string AltSymbol { get; set; }
        public double? AltFactor { get; set; }
        public string Alt2Symbol { get; set; }
        public double? Alt2Factor { get; set; }
        /// <summary>
        /// Looks the unit up again in the helper by ExternalId, so it reports the symbol of the
        /// registered UOM for that id, or "" when there is none; reading it initialises the helper
        /// if needed.
        /// </summary>
        public string UomSymbol {
            get {
                var uoms = UOMHelper.GetUnitOfMeasuresByExternalId(this.ExternalId);
                return uoms?.Symbol ?? "";
            }
        }
    }
}

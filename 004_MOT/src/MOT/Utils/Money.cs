using System;
using System.Linq;
using MOT.Extensions;

namespace MOT.Utils
{
    public class Money
    {
        /// <summary>
        /// Arrotondemento svocerr.
        /// ES: 
        /// - 0.125 -> 0.15
        /// - 0.155 -> 0.15
        /// </summary>
        public static Decimal roundSwiss(Decimal d)
        {
            // Doubling, rounding to one decimal and halving rounds to the nearest 0.05, e.g. 0.125
            // becomes 0.25, rounds to 0.3, halves to 0.15.
            d = Decimal.Multiply(d, 2);
            d = Math.Round(d, 1, MidpointRounding.AwayFromZero);
            d = Decimal.Divide(d, 2);
            // Halving a one-decimal value gives at most two decimals, so this round only fixes the
            // scale.
            d = Math.Round(d, 2, MidpointRounding.AwayFromZero);
            return d;
        }

        public static Decimal ToTwoDigitRound(Decimal d)
        {
            // Same as Math.Round(d, 2, AwayFromZero): 0.125 becomes 12.5, then 13, then 0.13.
            d = Decimal.Multiply(d, 100);
            d = Math.Round(d, 0, MidpointRounding.AwayFromZero);
            d = Decimal.Divide(d, 100);
            d = Math.Round(d, 2, MidpointRounding.AwayFromZero);
            return d;
        }


        /// <summary>
        /// Converte a due cifre, T'orna all'indietro alla visulaizzazione adattata classica, con il punto o la virgola ;
        /// ES: 
        /// - 0.125 -> 0.13
        /// - 0.155 -> 0.16
        /// </summary>
        public static String ToTwoDigit(Decimal x)
        {
            // As ToDotString: "0.00" has no group separators, so only the decimal separator
            // becomes a dot, e.g. "1234,50" becomes "1234.50".
            return ToDotString(x);
        }
        public static String ToDotString(Decimal x)
        {
            return x.ToString("0.00").Replace(",", ".");
        }

        public static String ToDecimal(String x)
        {
            return x?.Replace(",", ".");
        }

        public static String ToTwoDigit(String x)
        {

            // Appending "." when needed and then "00" pads the decimals; the cut keeps at least two
            // decimals, so "5" becomes "5.00" and "3,1" becomes "3.10".
            x = x.Replace(",", ".");
            if (!x.Contains("."))
            {
                x += ".";
            }
            x += "00";
            return x.FirstChars(Math.Max(x.Length - 2, x.IndexOf('.') + 3));
        }







    }
}

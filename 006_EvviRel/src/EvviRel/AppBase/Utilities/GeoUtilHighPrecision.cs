/*
 * Converts positions between Swiss projected coordinates (Bessel 1841 ellipsoid) and WGS84
 * latitude/longitude, and handles degree, minute, second and millisecond forms of angles. The
 * precise paths go through geocentric X/Y/Z: ellipsoid to Cartesian, a seven-parameter Helmert
 * shift, then iterative latitude recovery on the target ellipsoid. ChToWgs and WgsToCh use the
 * same shift and rotation constants with opposite signs. ch1903ToWgs84 is a separate closed-form
 * polynomial approximation. The TPos helpers split and rebuild angles, and FormatCoordinate turns
 * a TLocation into a display string.
 */
using System;

namespace EvviRel.AppBase.Utilities
{
    using System;
    public class GeoUtilHighPrecision
    {

        /// <summary>
        /// Inverse of WgsToCh. lNorth and lEast are Swiss metres. The result holds latitude and
        /// longitude, each split into degrees, minutes, seconds and milliseconds by
        /// GradToGradminsec.
        /// </summary>
        public static TWgsPos ChToWgs(double lNorth, double lEast)
        {
            double x, y, z, B;
            int j;
            double m;
            double hfrz;
            /* Ausgangsdaten: Schweizer Koordinaten in CHLV03 */
            double pi = Math.PI;
            double X = lNorth;
            double Y = lEast;
            // Height is fixed at 1 m in both directions, so ellipsoidal height never comes from
            // the input.
            double H = 1;
            /* Bessel 1841 */
            double ea = 0.81947406867611;
            double eb = 0.1298452241431;
            double e1 = 0.81869435858167;
            double es = Math.Sqrt(0.006674372230614);
            double a = 6377397.155;
            double lamdas = 0.0030667323772751;
            double alpha = 1.00072913843038;
            double b0 = 6378815.90365;
            // Removes the 200000/600000 origin offsets and divides by the sphere radius b0, giving
            // angles on the projection sphere. At the origin both b and l are 0.
            double b = 2 * (Math.Atan(Math.Exp((X - 200000) / b0)) - pi / 4);
            double l = (Y - 600000) / b0;

            // Rotates the sphere back from the projection's oblique pole: x becomes spherical
            // longitude and y spherical latitude, both in radians.
            x = Math.Atan(Math.Sin(l) / (-Math.Sin(e1) * Math.Tan(b) + Math.Cos(e1) * Math.Cos(l)));
            y = Math.Asin((Math.Cos(e1) * Math.Sin(b)) + (Math.Sin(e1) * Math.Cos(b) * Math.Cos(l)));

            // Iterativ Breite im Bessel-Ellipsoid
            b = ea;
            // hfrz holds the change between passes. Starting it at 1 lets the loop run at least
            // once.
            hfrz = 1;
            j = 0;
            // 1e-26 is far below double resolution for radian values near 0.8 (spacing about
            // 1e-16). In practice the loop stops when two passes give the same value, or after
            // 1000 passes.
            while (hfrz > 1e-26 && j < 1000)
            {
                hfrz = b;
                double evis = es * Math.Sin(b);
                m = 1 / alpha * (Math.Log(Math.Tan(pi / 4 + y / 2)) - lamdas) + es / 2 * Math.Log((1 + evis) / (1 - evis));
                b = 2 * (Math.Atan(Math.Exp(m)) - pi / 4);
                hfrz = Math.Abs(hfrz - b);
                j++;
            }

            // Ellipsoidal longitude comes straight from the spherical longitude with no iteration.
            // Latitude b needed the loop above.
            B = x / alpha + eb;

            // Transformation in das geozentrische Koordinatensystem
            double h = H;
            double e2 = 0.006674372230614;
            // n is the prime-vertical radius of curvature. It grows with latitude, so the
            // Cartesian conversion must use the converged b.
            double n = a / Math.Sqrt(1 - e2 * Math.Pow(Math.Sin(b), 2));
            x = (n + h) * Math.Cos(b) * Math.Cos(B);
            y = (n + h) * Math.Cos(b) * Math.Sin(B);
            z = (n * (1 - e2) + h) * Math.Sin(b);
            double tx = 660.075;
            double ty = 13.551;
            double tz = 369.34;
            double ds = 1.00000566;
            double rx = 3.903428872085318E-06;
            double ry = 2.8007298506753006E-06;
            double rz = 4.616570404450201E-06;

            // Helmert transform: translation tx/ty/tz, scale ds and small rotations rx/ry/rz in
            // radians. WgsToCh applies the negated set.
            double xw = tx + ds * (Math.Cos(ry) * Math.Cos(rz) * x + (Math.Cos(rx) * Math.Sin(rz) + Math.Sin(rx) * Math.Sin(ry) * Math.Cos(rz)) * y + (Math.Sin(rx) * Math.Sin(rz) - Math.Cos(rx) * Math.Sin(ry) * Math.Cos(rz)) * z);

            double yw = ty + ds * (-Math.Cos(ry) * Math.Sin(rz) * x + (Math.Cos(rx) * Math.Cos(rz) - Math.Sin(rx) * Math.Sin(ry) * Math.Sin(rz)) * y + (Math.Sin(rx) * Math.Cos(rz) - Math.Cos(rx) * Math.Sin(ry) * Math.Sin(rz)) * z);

            double zw = tz + ds * (Math.Sin(ry) * x - Math.Sin(rx) * Math.Cos(ry) * y + Math.Cos(rx) * Math.Cos(ry) * z);

            /* WGS84 */
            a = 6378137.0;
            e2 = 0.00669438;
            // Atan of yw/xw without a quadrant check, so the result lies in (-90°, 90°).
            double lon = Math.Atan(yw / xw);
            // Seed latitude for the geocentric-to-geodetic iteration. Height h and latitude b are
            // refined together on each pass.
            b = 0.8194740686664255;
            hfrz = 1;
            j = 0;
            while (hfrz > 1e-26 && j < 1000)
            {
                hfrz = b;
                n = a / Math.Sqrt(1 - e2 * Math.Pow(Math.Sin(b), 2));
                // h is recomputed from the distance to the polar axis before b is updated, so each
                // pass uses the previous latitude.
                h = Math.Sqrt(Math.Pow(xw, 2) + Math.Pow(yw, 2)) / Math.Cos(b) - n;
                b = Math.Atan(zw / Math.Sqrt(Math.Pow(xw, 2) + Math.Pow(yw, 2)) / (1 - n * e2 / (n + h)));
                hfrz = Math.Abs(hfrz - b);
                j++;
            }

            TWgsPos erg = default(TWgsPos);
            // Converts radians to decimal degrees before splitting into degree parts.
            erg.xNorth = GradToGradminsec(b * 180 / pi);
            erg.xEast = GradToGradminsec(lon * 180 / pi);
            return erg;
        }

        /// <summary>
        /// Inputs are whole milliseconds of arc. They are converted to decimal degrees via
        /// MilliSecToGradminsec and passed to the double overload.
        /// </summary>
        public static TSwissPos WgsToCh(long lNorth, long lEast)
        {
            TPos xPosN, xPosE;

            xPosN = MilliSecToGradminsec(lNorth);
            xPosE = MilliSecToGradminsec(lEast);
            return WgsToCh(xPosN.dDeg, xPosE.dDeg);          // Grad

        }

        /// <summary>
        /// Each axis is given as four parts. GradminsecToGrad merges them into decimal degrees
        /// before the main conversion.
        /// </summary>
        public static TSwissPos WgsToCh(Int16 sNorthDegr, Int16 sNorthMin, Int16 sNorthSec, Int16 sNorthMsec, Int16 sEastDegr, Int16 sEastMin, Int16 sEastSec, Int16 sEastMsec)
        {
            return WgsToCh(GradminsecToGrad(sNorthDegr, sNorthMin, sNorthSec, sNorthMsec), GradminsecToGrad(sEastDegr, sEastMin, sEastSec, sEastMsec));
        }

        /// <summary>
        /// Forward conversion from decimal degrees to Swiss metres. The results are rounded to
        /// whole metres.
        /// </summary>
        public static TSwissPos WgsToCh(double dNorth, double dEast)
        {
            /***************************************************************/
            //Ausgangskoordinaten
            /***************************************************************/
            double north = dNorth;                               /*Nordkoordinate in Dezimalgrad*/
            double east = dEast;                                /*Ostkoordinate in Dezimalgrad*/
            double hd = 1;                                      /*orthometrische Höhe in Meter*/

            /***************************************************************/
            //Definition des Umwandlungsellipsoides, Berechnung seiner Krümmungsmasse
            /***************************************************************/
            double re = 57.29577951308232;                      /*Winkeleinheit in Altgrad*/
            // re is 180/π, so dividing by it turns degrees into radians.
            double b = north / re;
            double l = east / re;
            double a = 6.378137E6;
            double e2 = 0.00669438;
            // The Cartesian x0/y0/z0 below use the fixed 1 m height in hd.
            double N = a / Math.Sqrt(1 - e2 * Math.Pow(Math.Sin(b), 2));   /*Querkrümmungsradius beim Aufpunkt*/

            /***************************************************************/
            //Transformation in das geozentrische Koordinatensystem
            /***************************************************************/
            double x0 = (N + hd) * Math.Cos(b) * Math.Cos(l);
            double y0 = (N + hd) * Math.Cos(b) * Math.Sin(l);
            double z0 = (N * (1 - e2) + hd) * Math.Sin(b);
            /* Transformationsparameter */
            double tx = -660.075;
            double ty = -13.551;
            double tz = -369.34;
            // 0.99999436 is close to 1/1.00000566, the scale used in ChToWgs. Their product
            // differs from 1 by about 3e-11.
            double ds = 0.99999436;
            /* Drehung */
            double rx = -3.903428872085318E-06;
            double ry = -2.8007298506753006E-06;
            double rz = -4.616570404450201E-06;
            /* Berechnung der Landeskoordinaten */
            double xs = tx + ds * (Math.Cos(ry) * Math.Cos(rz) * x0 + (Math.Cos(rx) * Math.Sin(rz) + Math.Sin(rx) * Math.Sin(ry) * Math.Cos(rz)) * y0 + (Math.Sin(rx) * Math.Sin(rz) - Math.Cos(rx) * Math.Sin(ry) *
                                Math.Cos(rz)) * z0);
            double ys = ty + ds * (-Math.Cos(ry) * Math.Sin(rz) * x0 + (Math.Cos(rx) * Math.Cos(rz) - Math.Sin(rx) * Math.Sin(ry) * Math.Sin(rz)) * y0 + (Math.Sin(rx) * Math.Cos(rz) - Math.Cos(rx) * Math.Sin(ry) *
                                Math.Sin(rz)) * z0);
            double zs = tz + ds * (Math.Sin(ry) * x0 - Math.Sin(rx) * Math.Cos(ry) * y0 + Math.Cos(rx) * Math.Cos(ry) * z0);

            /***************************************************************/
            //Iterative Berechnung der geodätischen Lage im Bessel-Ellipsoid
            /***************************************************************/
            a = 6.377397155E6;
            e2 = 0.006674372231;
            // Same quadrant-free Atan as in ChToWgs, now giving Bessel longitude from the shifted
            // coordinates.
            l = Math.Atan(ys / xs);
            b = 0.8194740686664255;

            TSwissPos erg;
            
            {
                // Iterativ Breite
                int i = 0;
                double hfrb = 1;
                // Same convergence rule as in ChToWgs. hd and N are overwritten on every pass, so
                // the height found here is not used later.
                while (hfrb > 1e-26 && i < 1000)
                {
                    hfrb = b;
                    N = a / Math.Sqrt(1 - e2 * Math.Pow(Math.Sin(b), 2));   //Querkrümmungsradius beim Aufpunkt
                    hd = Math.Sqrt(Math.Pow(xs, 2) + Math.Pow(ys, 2)) / Math.Cos(b) - N;
                    b = Math.Atan(zs / Math.Sqrt((Math.Pow(xs, 2) + Math.Pow(ys, 2))) / (1 - N * e2 / (N + hd)));
                    hfrb = Math.Abs(hfrb - b);
                    i++;
                }

                /***************************************************************/
                //Projektion in Landeskoordinaten
                /***************************************************************/
                double l0 = 0.1298452241431;
                double b0 = 0.81869435858167;
                double e = Math.Sqrt(0.006674372230614);
                double k = 0.0030667323772751;
                double alpha = 1.00072913843038;
                double r = 6.37881590365E6;
                // s is the isometric latitude mapped onto the projection sphere. bk then turns it
                // back into a spherical latitude.
                double s = alpha * Math.Log(Math.Tan(Math.PI / 4 + b / 2)) - alpha * e / 2 * Math.Log((1 + e * Math.Sin(b)) / (1 - e * Math.Sin(b))) + k;
                double bk = 2 * (Math.Atan(Math.Exp(s)) - Math.PI / 4);
                double lk = alpha * (l - l0);
                // Rotates to the oblique sphere centred on b0/l0, giving the sphere's longitude lq
                // and latitude bq.
                double lq = Math.Atan(Math.Sin(lk) / (Math.Sin(b0) * Math.Tan(bk) + Math.Cos(b0) * Math.Cos(lk)));
                double bq = Math.Asin(Math.Cos(b0) * Math.Sin(bk) - Math.Sin(b0) * Math.Cos(bk) * Math.Cos(lk));
                // Adding 0.5 before the (long) casts rounds to the nearest metre for positive
                // values. For example, 600123.7 + 0.5 truncates to 600124.
                double y = 600000.5 + r * lq;
                double x = 200000.5 + r / 2 * Math.Log((1 + Math.Sin(bq)) / (1 - Math.Sin(bq)));

                erg = default(TSwissPos);
                erg.North = (long)x;
                erg.East = (long)y;

                return erg;
            }
        }

        /// <summary>
        /// Plain sum with no sign handling. For example, 46, 30, 36, 500 gives 36.5″ → 30.608333′ →
        /// 46.5101389°.
        /// </summary>
        public static double GradminsecToGrad(double gr, double min, double sec, double msec)
        {
            double helpsec = msec / 1000 + sec;
            double helpmin = min + helpsec / 60;
            double helpgra = gr + helpmin / 60;

            return helpgra;
        }

        /// <summary>
        /// The casts truncate toward zero, so negative input gives negative parts. 46.5 gives 46°,
        /// 30′, 0″, 0 ms and lDegAllMillisec 167400000. Floating rounding can leave one unit less
        /// in a lower field.
        /// </summary>
        public static TPos GradToGradminsec(double dDeg)
        {
            TPos erg = default(TPos);

            {
                double helpmin;
                double helpsec;

                erg.sDeg = (Int16)(dDeg);                   // ' Grad berechnen
                helpmin = 60 * (dDeg - erg.sDeg);           // ' Minuten ber..
                erg.sMin = (Int16)(helpmin);
                helpsec = 60 * (helpmin - erg.sMin);        // ' Sekunden ber..
                erg.sSec = (Int16)(helpsec);
                erg.sMillisec = (Int16)(1000 * (helpsec - erg.sSec));  // ' Milisek ber..

                // Total milliseconds rebuilt from the truncated parts, so it can differ slightly
                // from dDeg.
                erg.lDegAllMillisec = erg.sDeg * 60 * 60 * 1000 + erg.sMin * 60 * 1000 + erg.sSec * 1000 + erg.sMillisec;
                erg.dDeg = dDeg;
                return erg;
            }
        }

        /// <summary>
        /// Inverse of the lDegAllMillisec packing. For example, 167400000 → 46 degrees, remainder
        /// 1800000 → 30 minutes, 0 seconds, 0 ms, and dDeg 46.5.
        /// </summary>
        public static TPos MilliSecToGradminsec(long lMillisec)
        {
            TPos erg = default(TPos);
            {
                long helpmmm;

                helpmmm = lMillisec;
                // The degree remainder is taken first, so minutes come from what is left after
                // whole degrees.
                helpmmm = helpmmm % 3600000;
                erg.sDeg = (Int16)(lMillisec / 3600000);	 // 'Integer!
                erg.sMin = (Int16)(helpmmm / 60000);
                helpmmm %= 60000;
                erg.sSec = (Int16)(helpmmm / 1000);
                erg.sMillisec = (Int16)(helpmmm % 1000);
                erg.dDeg = GradminsecToGrad(erg.sDeg, erg.sMin, erg.sSec, erg.sMillisec);
                erg.lDegAllMillisec = lMillisec;
            }

            return (erg);
        }

        /* Latitude */
        private static double Y_Name(double a, double b)
        {
            // Both axes are scaled to units of 1000 km from the origin. At the origin yh = xh = 0
            // and the result is 16.9023892·100/36 ≈ 46.95108.
            double yh = ((a - 600000) / 1000000);
            double xh = ((b - 200000) / 1000000);

            /* Breiten Koordinaten */
            return (16.9023892 + 3.238272 * xh - 0.270978 * Math.Pow(yh, 2) - 0.002528 * Math.Pow(xh, 2) - 0.0447 * Math.Pow(yh, 2) * xh - 0.014 * Math.Pow(xh, 3)) * 100 / 36;
        }

        /* Longitude */
        private static double X_Name(double a, double b)
        {
            // Same offsets as Y_Name. At the origin the result is 2.6779094·100/36 ≈ 7.43864.
            double yh = ((a - 600000) / 1000000);
            double xh = ((b - 200000) / 1000000);

            /* Längen Koordinaten */
            return (2.6779094 + 4.728982 * yh + 0.791484 * yh * xh + 0.1306 * yh * Math.Pow(xh, 2) - 0.0436 * Math.Pow(yh, 3)) * 100 / 36;
        }

        public static TLocation ch1903ToWgs84(double north, double east)
        {
            // Swaps when north is larger, so the larger value is always treated as east. Callers
            // may pass the pair in either order, as long as east exceeds north.
            if (north > east)
            {
                double tausch;

                tausch = north;
                north = east;
                east = tausch;
            }

            TLocation loc = default(TLocation);

            // Y_Name and X_Name take east first and north second.
            loc.Latitude = Y_Name(east, north);
            loc.Longitude = X_Name(east, north);
            return loc;
        }

        /// <summary>
        /// Splits both axes with Floor, which for negative values rounds down rather than toward
        /// zero. The longitude parts come first in the output string.
        /// </summary>
        public static string FormatCoordinate(TLocation locWgs84)
        {
            string dsgsec, dmnsec;

            var x = locWgs84.Latitude; var y = locWgs84.Longitude;
            int dsg = (int)(Math.Floor(x));
            var dmnsec_tot = (x - dsg) * 60;
            int dmn = (int)(Math.Floor(dmnsec_tot));
            var dsgsec_tot = (dmnsec_tot - dmn) * 60;

            int dsc = 0;
            double dscsec = 0.0;
            dsc = (int)(Math.Floor(y));
            var dmnsec_tot2 = (y - dsc) * 60;
            int dmc = (int)(Math.Floor(dmnsec_tot2));
            dscsec = (dmnsec_tot2 - dmc) * 60;
            // dmnsec holds the latitude seconds and dsgsec the longitude seconds, despite their
            // names. ToString("0.0") follows the current culture's decimal separator.
            dmnsec = dsgsec_tot.ToString("0.0");
            dsgsec = dscsec.ToString("0.0");
            // Builds an HTML-oriented string with the &deg; entity: longitude degrees, minutes and
            // seconds, then latitude degrees, minutes and seconds, separated by ' and " marks.
            return "x&deg;" + dsc.ToString() + "'" + dmc.ToString() + "\"" + dsgsec + "'" + dsg.ToString() + "'" + dmn.ToString() + "\"" + dmnsec + " " + "'";
        }
    }
}


/*
 * Builds Google Maps URLs for a coordinate or an address and opens them in the platform browser.
 * Each public entry point starts from GetBaseUri, which chooses the place or directions path, then
 * appends its own escaped location text and passes the result to Open. Open escapes the string
 * again when needed before handing it to the platform. Subclasses can override GetBaseUri and the
 * multi-part address overload to change the URL shape.
 */
namespace EvviRel.AppBase.Utils
{
    #region

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    #endregion

    public class GMapUtils
    {
        /// <summary>
        /// A supplied gmapUrl is joined unchanged, so it must end with a slash for the path to
        /// attach correctly; null or empty falls back to the built-in Maps address.
        /// </summary>
        protected virtual string GetBaseUri(string gmapUrl, bool directionMode = false)
        {
            if (string.IsNullOrEmpty(gmapUrl))
                gmapUrl = "https://maps.google.com/";

            string dirPart = "maps/place/";
            if (directionMode)
                dirPart = "maps/dir/";
            return $"{gmapUrl}{dirPart}";
        }

        public void OpenGMapAtGeoCoordinate(string gmap_url, double latitude, double longitude, bool directionMode = false)
        {
            string uri;
            // Coordinates use the invariant culture and at most five decimals, so a comma-decimal
            // locale still gives a dot, e.g. 48.1234567 becomes 48.12346.
            uri = $"{GetBaseUri(gmap_url, directionMode)}{latitude.ToString("#.#####", CultureInfo.InvariantCulture)},{longitude.ToString("#.#####", CultureInfo.InvariantCulture)}";
            Open(uri);
        }

        public virtual void OpenGMapAtAddress(string gmap_url,
            string street,
            string houseNr,
            string city,
            string zip,
            bool directionMode = false)
        {
            // Parts are escaped and joined with "+", e.g. street "Main St", house "5", city "Town"
            // gives "Main%20St+5+Town"; empty parts are skipped, so an empty street can leave a
            // leading "+".
            var url = new StringBuilder(GetBaseUri(gmap_url, directionMode));
            if (!string.IsNullOrEmpty(street))
                url.Append(Uri.EscapeDataString(street));

            if (!string.IsNullOrEmpty(houseNr))
                url.Append("+" + Uri.EscapeDataString(houseNr));

            if (!string.IsNullOrEmpty(city))
                url.Append("+" + Uri.EscapeDataString(city));

            if (!string.IsNullOrEmpty(zip))
                url.Append("+" + Uri.EscapeDataString(zip));

            var uri = url.ToString();
            Open(uri);
        }

        /// <summary>
        /// The whole address is escaped as one piece, so its spaces and commas become percent codes
        /// rather than plus separators.
        /// </summary>
        public void OpenGMapAtAddress(string gmap_url, string address, bool directionMode = false)
        {
            var url = new StringBuilder(GetBaseUri(gmap_url, directionMode));
            if (!string.IsNullOrEmpty(address))
                url.Append(Uri.EscapeDataString(address));

            var uri = url.ToString();
            Open(uri);
        }

        /// <summary>
        /// Escapes only when the string is not a well-formed absolute URI or fails the UTF-8 check,
        /// so URIs that are already valid reach the browser unchanged.
        /// </summary>
        protected void Open(string uri)
        {
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute)
                || !StringUtils.IsEncodingRight(uri, Encoding.UTF8))
            {
                // OpenUrls, which are not Well Formed or do not have right UTF-8-Encoding, will be encoded
                uri = Uri.EscapeUriString(uri);
            }

            MApplication.Instance.Platform.OpenUrlInBrowser(uri);
        }
    }
}

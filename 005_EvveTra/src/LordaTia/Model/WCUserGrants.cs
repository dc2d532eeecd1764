using MOT;

namespace  LordaTia.Model
{
    public class WCUserGrants
    {
        public const string APPOINTMENTBOOKING_SE_SPECIALISED = "MonoMOT.WC_SPECIALISED_SE_BOOKING";
        public const string SERVICEDOCS_QR_ENABLED = "MonoMOT.WC_SERVICEDOCS_QR_ENABLED";
        /// <summary>
        /// Check whether the user grant exists and, if requested, whether it has write permissions.
        /// </summary>
        /// <param name="grantName"> Name of the grant </param>
        /// <param name="write"> Check if user is allows to write the resource </param>
        public static bool hasGrant(string grantName, bool write = false)
        {
            string value = null;
            // A grant missing from the dictionary always yields false, whatever write asks for.
            bool hasGrant = MLApplication.MLInstance.ResourceModel.Grants.TryGetValue(grantName, out value);
            // With write false, any grant that exists passes. With write true, the stored value
            // must be non-null and contain "w".
            bool hasWriteGrant = hasGrant == false ? hasGrant : (!write || (value != null && value.Contains("w")));
            return hasWriteGrant;
        }
    }
}

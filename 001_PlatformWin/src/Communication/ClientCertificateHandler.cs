/*
 * Chooses the client certificate sent for each server authority (host plus any non-default port),
 * using a lazily created single instance. The constructor takes a snapshot of the personal
 * certificate store. SetCallbacks must run before Setup, because Setup reads the saved choice
 * through the search callback. Setup registers an authority and tries to restore its saved choice
 * from the key "alias_" plus the authority. ValidateHttpWebRequest returns the associated
 * certificate. For a registered authority with no association, it shows a selection dialog,
 * remembers the pick through Set, and throws if nothing is picked. For an authority never
 * registered, it returns null.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Communication.Exceptions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Platform_Win.Communication
{
    /// <summary>
    /// The search callback returns the value saved under a key, or null. The store callback saves a
    /// value under a key and is called with null to drop a saved choice.
    /// </summary>
    public delegate string SearchCallbackDelegate(string key);
    public delegate void StoreCallbackDelegate(string key, string value);

    public class ClientCertificateHandler
    {
        internal const string PREF_ALIAS = "alias";

        static ClientCertificateHandler _Instance;

        public static ClientCertificateHandler Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new ClientCertificateHandler();
                return _Instance;

            }
        }

        public int CLIENT_CERTIFICATE_MISSING_EXCEPTION = 123456789;

        private X509Certificate2Collection m_certs;

        /// <summary>
        /// Maps an authority such as "example.com:8443" to the certificate chosen for it.
        /// </summary>
        private Dictionary<string, X509Certificate2> doneAssociations = new Dictionary<string, X509Certificate2>();
        /// <summary>
        /// Only the keys are used; they mark the authorities passed to Setup, and every value is an
        /// empty string.
        /// </summary>
        private Dictionary<string, String> clientCertificateHandledConnections = new Dictionary<string, string>();

        SearchCallbackDelegate seachCallback;
        StoreCallbackDelegate storeCallback;

        /// <summary>
        /// Becomes true after the first Setup call and stays true after Reset, which leaves
        /// registered authorities in place.
        /// </summary>
        public bool SetupDone
        {
            get
            {
                return clientCertificateHandledConnections.Count > 0;
            }

        }

        public X509Certificate2Collection ReadClientCertificates()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // A personal store that does not exist yet opens as an empty one.
            store.Open(OpenFlags.ReadOnly);
            // Copied into a new collection so the certificates stay usable after the store is
            // closed.
            X509Certificate2Collection certList = new X509Certificate2Collection(store.Certificates);
            store.Close();
            return certList;
        }

        private ClientCertificateHandler()
        {
            m_certs = ReadClientCertificates();
        }

        public void SetCallbacks(SearchCallbackDelegate seachCallback, StoreCallbackDelegate storeCallback)
        {
            this.seachCallback = seachCallback;
            this.storeCallback = storeCallback;

            // Both settings are process-wide and affect every ServicePointManager connection, not
            // only those handled here.
            ServicePointManager.Expect100Continue = true;

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        public void Setup(Uri targeturl)
        {
            // Dictionary.Add throws if the same authority is passed to Setup twice.
            clientCertificateHandledConnections.Add(targeturl.Authority, "");  //dit hier maakt de records aan die later worden ingevuld

            string identifier = seachCallback("alias_" + targeturl.Authority);

            if (identifier != null)
            {
                for (int t = 0; t < m_certs.Count; t++)
                {
                    // The identifier is the issuer name followed by the serial number; issuer
                    // "CN=Root" with serial "01AB" gives "CN=Root01AB".
                    if (CertIdentifier(m_certs[t]) == identifier)
                    {
                        doneAssociations.Add(targeturl.Authority, m_certs[t]);
                        return;
                    }
                }
            }

            // Reached when nothing was saved or the saved certificate is no longer in the
            // snapshot; the stale value is cleared, so the next request prompts the user.
            storeCallback("alias_" + targeturl.Authority, null);
        }

        private string CertIdentifier(X509Certificate2 cer)
        {
            return cer.Issuer + cer.SerialNumber;
        }

        /// <summary>
        /// Does nothing for a null or empty identifier or for one that matches no certificate. On a
        /// match it both associates the certificate and saves the identifier.
        /// </summary>
        public void Set(Uri targeturl, string identifier)
        {
            if (string.IsNullOrEmpty(identifier) == false)
            {
                for (int i = 0; i < m_certs.Count; i++)
                {
                    var ci = CertIdentifier(m_certs[i]);
                    if (ci == identifier)
                    {
                        doneAssociations.Add(targeturl.Authority, m_certs[i]);
                        storeCallback("alias_" + targeturl.Authority, ci);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every association and its saved value. Registered authorities remain, so the next
        /// request to each shows the selection dialog again.
        /// </summary>
        public void Reset()
        {
            foreach (var key in doneAssociations.Keys)
            {
                this.storeCallback("alias_" + key, null);
            }

            doneAssociations.Clear();
        }

        public X509Certificate2 ValidateHttpWebRequest(Uri requestUri)
        {
            X509Certificate2 selectedcert = null;

            if (!doneAssociations.TryGetValue(requestUri.Authority, out selectedcert))
            {
                if (clientCertificateHandledConnections.ContainsKey(requestUri.Authority))
                {
                    // The list offered is the snapshot taken at construction, so certificates
                    // added to the store later do not appear. The dialog is modal.
                    X509Certificate2Collection myCerts = X509Certificate2UI.SelectFromCollection(m_certs, "Select title", "Select message", X509SelectionFlag.SingleSelection);

                    if (myCerts.Count >= 1)
                    {
                        selectedcert = myCerts[0];
                        // Instance is this same object, so Set records the association and saves
                        // it for the next Setup.
                        Instance.Set(requestUri, CertIdentifier(selectedcert));
                    }
                    else
                        throw new CommunicationException(CommunicationException.CommThreadMustDie, "Need to select a client certificate!");
                }
            }

            return selectedcert;
        }
    }
}

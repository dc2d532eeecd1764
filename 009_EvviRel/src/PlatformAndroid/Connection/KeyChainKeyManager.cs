/*
 * Supplies one client certificate from the Android KeyChain to a TLS handshake. FromAlias reads
 * the certificate chain and private key for an alias up front, turning KeyChain failures and
 * missing results into CommunicationException. The resulting manager always answers with that
 * alias, chain and key, and offers no server keys.
 */
using System;
using Android.Content;
using Android.Security;
using Java.Lang;
using Java.Security;
using Java.Security.Cert;
using Java.Util;
using Javax.Net.Ssl;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using Exception = System.Exception;

namespace EvviRel.PlatformAndroid.Connection
{
    public class KeyChainKeyManager : X509ExtendedKeyManager
    {
        private string alias;
        private X509Certificate[] certificateChain;
        private IPrivateKey privateKey;

        /// <summary>
        /// The two lookups can fail separately; each failure is logged and rethrown as
        /// CommunicationException with the original as its inner exception.
        /// </summary>
        public static KeyChainKeyManager FromAlias(Context context, string alias)
        {
            X509Certificate[] certs;
            try
            {
                certs = KeyChain.GetCertificateChain(context, alias);
            }
            catch (KeyChainException e)
            {
                Logger.error(e);
                throw new CommunicationException(e.Message, e);
            }
            catch (InterruptedException e)
            {
                Logger.error(e);
                throw new CommunicationException(e.Message, e);
            }

            IPrivateKey privateKey;
            try
            {
                privateKey = KeyChain.GetPrivateKey(context, alias);
            }
            catch (KeyChainException e)
            {
                Logger.error(e);
                throw new CommunicationException(e.Message, e);
            }
            catch (InterruptedException e)
            {
                Logger.error(e);
                throw new CommunicationException(e.Message, e);
            }

            // A null chain or key also counts as failure, so the constructor only ever receives
            // both values.
            if (certs == null || privateKey == null)
            {
                throw new CommunicationException("Could not retrieve certs or privateKey.");
            }

            return new KeyChainKeyManager(alias, certs, privateKey);
        }

        private KeyChainKeyManager(string alias, X509Certificate[] certificateChain, IPrivateKey privateKey)
        {
            this.alias = alias;
            this.certificateChain = certificateChain;
            this.privateKey = privateKey;
        }

        /// <summary>
        /// Ignores key types, accepted issuers and socket, so the same alias is offered whatever
        /// the server asks for.
        /// </summary>
        public override string ChooseClientAlias(string[] keyType, IPrincipal[] issuers, Java.Net.Socket socket)
        {
            return alias;
        }

        /// <summary>
        /// This and GetPrivateKey ignore their alias argument and return the values loaded by
        /// FromAlias.
        /// </summary>
        public override X509Certificate[] GetCertificateChain(string alias)
        {
            return this.certificateChain;
        }

        public override IPrivateKey GetPrivateKey(string alias)
        {
            return this.privateKey;
        }

        /// <summary>
        /// Null from the server-side methods and GetClientAliases means this manager offers no
        /// alias lists and no server key.
        /// </summary>
        public override string ChooseServerAlias(string keyType, IPrincipal[] issuers, Java.Net.Socket socket)
        {
            return null;
        }

        public override string[] GetClientAliases(string keyType, IPrincipal[] issuers)
        {
            return null;
        }

        public override string[] GetServerAliases(string keyType, IPrincipal[] issuers)
        {
            return null;
        }
    }
}

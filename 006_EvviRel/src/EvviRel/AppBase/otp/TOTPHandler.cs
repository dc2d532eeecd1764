/*
 * Keeps one process-wide set of time-based one-time password settings and produces codes from
 * them. SetTOTPData takes a settings URI, either plain or masked by XOR with random bytes, and
 * parses its query into TOTPData. It returns the masked form, which SetTOTPData accepts again when
 * the flag is set. After parsing, it marks the feature enabled and, if OnNewTOTPToken is assigned,
 * pushes a fresh code to it. GetNewTOTPToken needs SetTOTPData to have stored data first.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using EvviRel.AppBase.Log;
using Yort.Otp;

namespace EvviRel.AppBase.otp {

    public class TOTPHandler {
        private static TOTPHandler s_instance;
        /// <summary>
        /// Created lazily on first access. The constructor is private, so this property is the only
        /// way to get a handler.
        /// </summary>
        public static TOTPHandler Instance { get {
                if (s_instance == null) {
                    s_instance = new TOTPHandler();
                }
                return s_instance;
            } }

        public TOTPData TOTPData { get; private set; }

        public Action<string> OnNewTOTPToken { get; set; }

        /// <summary>
        /// Reads true once data has been set, even after the setter stores false, because the
        /// getter ORs the flag with TOTPData being non-null.
        /// </summary>
        public bool TimeBasedOneTimePasswordEnabled { get {  return m_timeBasedOneTimePasswordEnabled || TOTPData != null; } set { m_timeBasedOneTimePasswordEnabled = value; } }

        private bool m_timeBasedOneTimePasswordEnabled = false;
        private TOTPHandler() {}		

        public string SetTOTPData(string value, bool obfuscated) {
            if (string.IsNullOrEmpty(value)) {
                return null;
            }
            string toCheckUri = value;
            string econd = value;
            if (obfuscated) {
                toCheckUri = Deobfuscate(value);
            } else {
                econd = Obfuscate(value);
            }
            var uri = new Uri(toCheckUri);
            // Substring(1) drops the leading question mark of Uri.Query. A URI without a query
            // gives an empty string, and Substring(1) on it throws.
            var parameters = uri.Query.Substring(1).Split('&');
            // A new TOTPData replaces the old one before parsing, so fields absent from the query
            // stay at their defaults of null or zero.
            TOTPData = new TOTPData();
            foreach (string val in parameters) {
                // Keys are lower-cased, so A and a both match. The value is the segment after the
                // first '=', so d=6 sets Digits to 6. Unknown keys are ignored, and a repeated key
                // keeps its last value.
                string key = val.Split('=')[0].ToLowerInvariant();
                if (key == "a") { //algorithm
                    TOTPData.Algorithm = val.Split('=')[1];
                } else if (key == "d") { //digits
                    TOTPData.Digits = Int32.Parse(val.Split('=')[1]);
                } else if (key == "s") { //secret
                    TOTPData.Secret = OnetimePasswordSecret.FromBase32(val.Split('=')[1]);
                } else if (key == "p") { //period
                    TOTPData.Period = Int32.Parse(val.Split('=')[1]);
                }
            }
            Logger.info("new TOTP data set. algorithm=" + TOTPData.Algorithm + ", digits=" + TOTPData.Digits + ", period=" + TOTPData.Period);
            TimeBasedOneTimePasswordEnabled = true;
            if (OnNewTOTPToken != null) {
                OnNewTOTPToken(GetNewTOTPToken());
            }
            return econd;
        }

        private string Obfuscate(string val) {
            // Turn the secret into a byte array.
            byte[] securityKey = Encoding.UTF8.GetBytes(val);

            // There is one random byte per byte of UTF-8 input. The result is the Base64 of the
            // XORed bytes followed by the Base64 of the random bytes, and the two are equally
            // long.
            var randomValues = new byte[securityKey.Length];
            using (var rngCsp = RandomNumberGenerator.Create()) {
                // Fill it with random numbers.
                rngCsp.GetBytes(randomValues);
            }

            // Store the xor of the secret and the numbers.
            for (int i = 0; i < securityKey.Length; i++) {
                securityKey[i] = (byte)((securityKey[i] ^ randomValues[i]) & 0xFF);
            }

            return Convert.ToBase64String(securityKey) + Convert.ToBase64String(randomValues);
            }

        private string Deobfuscate(string val) {
            // We know that the first half the string is the encrypted secret, and the last half are the numbers used to obfuscate.
            var secretString = val.Substring(0, (val.Length / 2));
            var obfuscationString = val.Substring((val.Length / 2));
            // Turn the secret into a byte array.
            byte[] secretBytes = Convert.FromBase64CharArray(secretString.ToCharArray(), 0, secretString.Length);
            // Turn the numbers into a byte array. (should be the same size)
            byte[] obfuscationBytes = Convert.FromBase64CharArray(obfuscationString.ToCharArray(), 0, obfuscationString.Length);
            // XOR returns the original value.
            for (int i = 0; i < secretBytes.Length; i++) {
                // XOR with the same random byte restores the original byte.
                secretBytes[i] = (byte)((secretBytes[i] ^ obfuscationBytes[i]) & 0xFF);
            }
            return Encoding.UTF8.GetString(secretBytes, 0, secretBytes.Length);
        }

        public string GetNewTOTPToken() {
            IHashAlgorithm hashAlgorithm = null;
            // Names are matched case-sensitively against exactly these three values. Any other
            // value, including null, throws NotSupportedException.
            switch (TOTPData.Algorithm) {
                case "sha1":
                    hashAlgorithm = new Sha1HashAlgorithm();
                    break;
                case "sha256":
                    hashAlgorithm = new Sha256HashAlgorithm();
                    break;
                case "sha512":
                    hashAlgorithm = new Sha512HashAlgorithm();
                    break;
            }
            if (hashAlgorithm == null) {
                throw new NotSupportedException("Hash algorithm " + TOTPData.Algorithm + " not supported.");
            }

            // Digits sets the code length and Period becomes the time step in seconds, so p=30
            // gives a 30-second window. The generator is disposed after its password is read.
            using (var otpGenerator = OnetimePasswordGeneratorFactory.CreateFactory(true, hashAlgorithm, TOTPData.Digits, TimeSpan.FromSeconds(TOTPData.Period)).CreateNewPasswordGenerator(TOTPData.Secret)) {

                var otp = otpGenerator.GeneratedPassword;

                return otp;
            }
        }
    }
}

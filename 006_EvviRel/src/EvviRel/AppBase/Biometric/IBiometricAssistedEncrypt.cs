using System;

namespace EvviRel.AppBase.Biometric
{
	/// <summary>
    /// Utility Intarface to make usage of Biometric Auth Indispensible 
    /// (Symmetric Encrypt and Decrypt of a simple sting)
	/// </summary>
	public interface IBiometricAssistedEncrypt
	{
        bool IsBiometricEncryptEnabled();

        /// <summary>
        /// keyName is the same name passed to AuthenticateAndEncrypt and AuthenticateAndDecrypt.
        /// </summary>
        bool KeyAlreadyCreated(String keyName);

        /// <summary>
        /// Both methods return void; results arrive only through the callbacks.
        /// </summary>
        void AuthenticateAndEncrypt(String toBeEncrypted,
                                    String keyName,
                                    String title,
                                    String description,
                                    String abort,
									Action<EncryptedData> onEncrypted);

        /// <summary>
        /// Takes the encrypted string, while encrypt hands back EncryptedData.
        /// </summary>
        void AuthenticateAndDecrypt(String crypted,
                                    String keyName,
                                    String title,
                                    String description,
                                    String abort,
                                    Action<string> onDecrypted);
	}
}

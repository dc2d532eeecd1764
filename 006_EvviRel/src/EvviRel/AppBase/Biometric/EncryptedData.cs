using System;

namespace EvviRel.AppBase.Biometric
{
	/// <summary>
	/// Result of a biometric-assisted encryption: the ciphertext and the initialization vector that
	/// decryption needs. ToString gives the form that is stored: IV and ciphertext in Base64,
	/// separated by ':'.
	/// </summary>
	public class EncryptedData
	{
		public EncryptedData(byte[] ciphertext, byte[] initializationVector)
		{
			Ciphertext = ciphertext;
			InitializationVector = initializationVector;
		}

		public byte[] Ciphertext { get; private set; }

		public byte[] InitializationVector { get; private set; }

		public override string ToString()
		{
			return Convert.ToBase64String(InitializationVector ?? new byte[0]) + ":" + Convert.ToBase64String(Ciphertext ?? new byte[0]);
		}
	}
}

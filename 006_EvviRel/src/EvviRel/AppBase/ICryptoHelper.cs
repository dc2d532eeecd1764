/*
 * Declares byte-array encryption and decryption, each taking a source buffer and returning the
 * result as bytes.
 */
namespace EvviRel.AppBase;

public interface ICryptoHelper
{
	byte[] Encrypt(byte[] source);

	byte[] Decrypt(byte[] source);
}

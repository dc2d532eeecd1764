/*
 * An ICryptoHelper with no effect: Encrypt and Decrypt both return the same array they receive,
 * unchanged. Instance is created lazily and then shared.
 */
using EvviRel.AppBase;

namespace EvviRel.Utils
{
    public class EmptyCryptoHelper : ICryptoHelper
    {
        private static EmptyCryptoHelper? Instance_;

        public static EmptyCryptoHelper Instance => Instance_ = Instance_ == null ? new EmptyCryptoHelper() : Instance_;

        public byte[] Decrypt(byte[] source)
        {
            return source;
        }

        public byte[] Encrypt(byte[] source)
        {
            return source;
        }
    }
}

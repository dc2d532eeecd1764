// Stand-in for Yort.Otp (not served here): only the members that EvviRel's TOTPHandler calls.
// Secrets are decoded and time-based passwords computed by Otp.NET.
using System;
using OtpNet;

namespace Yort.Otp
{
    public static class OnetimePasswordSecret
    {
        /// <summary>
        /// The secret bytes of a Base32 text (RFC 4648), as authenticator links carry it.
        /// </summary>
        public static byte[] FromBase32(string base32) => Base32Encoding.ToBytes(base32);
    }

    public interface IHashAlgorithm
    {
        OtpHashMode Mode { get; }
    }

    public sealed class Sha1HashAlgorithm : IHashAlgorithm
    {
        public OtpHashMode Mode => OtpHashMode.Sha1;
    }

    public sealed class Sha256HashAlgorithm : IHashAlgorithm
    {
        public OtpHashMode Mode => OtpHashMode.Sha256;
    }

    public sealed class Sha512HashAlgorithm : IHashAlgorithm
    {
        public OtpHashMode Mode => OtpHashMode.Sha512;
    }

    public interface IOnetimePasswordGenerator : IDisposable
    {
        string GeneratedPassword { get; }
    }

    public sealed class OnetimePasswordGeneratorFactory
    {
        private readonly bool timeBased;
        private readonly IHashAlgorithm hashAlgorithm;
        private readonly int digits;
        private readonly TimeSpan period;

        private OnetimePasswordGeneratorFactory(bool timeBased, IHashAlgorithm hashAlgorithm, int digits, TimeSpan period)
        {
            this.timeBased = timeBased;
            this.hashAlgorithm = hashAlgorithm;
            this.digits = digits;
            this.period = period;
        }

        public static OnetimePasswordGeneratorFactory CreateFactory(bool timeBased, IHashAlgorithm hashAlgorithm, int digits, TimeSpan period)
        {
            // Counter-based passwords throw in this stub, unlike Yort.Otp, which also generates
            // counter-based (HOTP) passwords.
            if (!timeBased) throw new NotSupportedException("Only time-based passwords are provided.");
            return new OnetimePasswordGeneratorFactory(timeBased, hashAlgorithm, digits, period);
        }

        public IOnetimePasswordGenerator CreateNewPasswordGenerator(byte[] secret)
        {
            return new TimeBasedGenerator(new Totp(secret, (int)period.TotalSeconds, hashAlgorithm.Mode, digits));
        }

        private sealed class TimeBasedGenerator : IOnetimePasswordGenerator
        {
            private readonly Totp totp;

            public TimeBasedGenerator(Totp totp)
            {
                this.totp = totp;
            }

            /// <summary>
            /// The password of the current time step.
            /// </summary>
            public string GeneratedPassword => totp.ComputeTotp(DateTime.UtcNow);

            public void Dispose()
            {
            }
        }
    }
}

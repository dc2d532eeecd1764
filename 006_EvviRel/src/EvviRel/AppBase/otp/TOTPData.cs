/*
 * Holds the parsed settings a one-time password generator needs.
 */
namespace EvviRel.AppBase.otp
{
    public class TOTPData
    {
        public byte[] Secret { get; set; }
        public string Algorithm { get; set; }
        public int Digits { get; set; }
        public int Period { get; set; }
    }
}

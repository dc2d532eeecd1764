/*
 * Holds an NFC tag's serial number and its content as two plain, settable string properties.
 */
namespace EvviRel.AppBase.Nfc
{
    public class NfcData
    {
        private string serialNumber;
        private string content;

        public string SerialNumber { get => serialNumber; set => serialNumber = value; }
        public string Content { get => content; set => content = value; }
    }
}

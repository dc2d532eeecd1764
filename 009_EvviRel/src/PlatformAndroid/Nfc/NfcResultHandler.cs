/*
 * Reads the data that an Android intent carries about a scanned NFC tag and passes it to
 * registered callbacks as one NfcData. Execute chooses the thread, then ExecuteBack builds a hex
 * serial number from the tag ID. It fills Content from the intent's first NDEF message if there is
 * one, or else by connecting to the tag through Ndef or NfcV. ReadNdefMessage and ReadNfcVMessage
 * turn the raw bytes into text. The intent is disposed before any callback runs, and each callback
 * receives the same NfcData instance.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Nfc;
using Android.Nfc;
using Android.Nfc.Tech;
using System.Text;

namespace EvviRel.PlatformAndroid.Nfc
{
    /// <summary>
    /// Registered as a persistent listener; the RequestCode value is used as given.
    /// </summary>
    public class NfcResultHandler : IActivityResultListener
    {
        /// <summary>
        /// The list is kept by reference, not copied, so callbacks the owner adds later are still
        /// invoked; null or empty only triggers a warning log.
        /// </summary>
        protected List<Action<NfcData>> OnTagReadEvents;


        public NfcResultHandler(List<Action<NfcData>> onTagReadEvents)
        {
            this.OnTagReadEvents = onTagReadEvents;
        }


        public int RequestCode => 498738923;
        public ActivityResultListenerType Type => ActivityResultListenerType.Persistent;
        /// <summary>
        /// Off the UI thread the read runs at once; on the UI thread it is handed to
        /// PostponeExecuteBack rather than run inline.
        /// </summary>
        public void Execute(Intent intent)
        {
            if (!MApplication.Instance.Platform.IsUIThread())
            {
                this.ExecuteBack(intent);
            }
            else
            {
                MApplication.Instance.PostponeExecuteBack(() =>
                {
                    this.ExecuteBack(intent);
                }, true);
            }
        }
        public void Canceled()
        {
        }

        /// <summary>
        /// Errors in the read are logged and swallowed, so callbacks still receive whatever Content
        /// and SerialNumber were gathered before the failure.
        /// </summary>
        protected void ExecuteBack(Intent intent)
        {
            NfcData data = new NfcData()
            {
                Content = ""
            };

            // Declared outside the try so the finally block can dispose it.
            NdefMessage nfcMsg = null;

            try
            {
                #region Specific Part

                #region Serial number
                {
                    byte[] bytes = intent.GetByteArrayExtra(NfcAdapter.ExtraId);
                    // On little-endian hosts the ID bytes are reversed before hex formatting, e.g.
                    // {0x04, 0xA1} gives "A104" instead of "04A1".
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(bytes);
                    }
                    data.SerialNumber = BitConverter.ToString(bytes).Replace("-", "");
                }
                #endregion


                #region NDEF Message
                var rawMessages = intent.GetParcelableArrayExtra(NfcAdapter.ExtraNdefMessages);
                if (rawMessages != null && rawMessages.Length > 0)
                {
                    // Only the first message is read; any further messages in the array are
                    // ignored.
                    nfcMsg = (NdefMessage)rawMessages[0]; // only one message sent during the beam
                    data.Content += this.ReadNdefMessage(nfcMsg);
                }
                #endregion


                #region Other Message typs
                else if (intent.GetParcelableExtra(NfcAdapter.ExtraTag) is Android.Nfc.Tag tagFromIntent)
                {
                    string[] techList = tagFromIntent.GetTechList();
                    // The first Ndef or NfcV entry in the tech list is read and ends the loop;
                    // each unmatched tech before it logs a warning.
                    for (int i = 0; i < techList.Length; i++)
                    {
                        string tech = techList[i];
                        if (String.Equals(tech, typeof(Android.Nfc.Tech.Ndef).FullName, StringComparison.OrdinalIgnoreCase))
                        {
                            var ndef = Android.Nfc.Tech.Ndef.Get(tagFromIntent);
                            {
                                ndef.Connect();
                                data.Content += this.ReadNdefMessage(ndef.NdefMessage);
                                ndef.Close();
                            }
                            break;
                        }
                        else if (String.Equals(tech, typeof(NfcV).FullName, StringComparison.OrdinalIgnoreCase))
                        {
                            data.Content += this.ReadNfcVMessage(tagFromIntent);
                            break;
                        }

                        AppBase.Log.Logger.warn("Not handled type", tech);
                    }
                }
                #endregion

                #endregion
            }
            catch (Exception exc)
            {
                //NLog: catch any exception and log it.
                AppBase.Log.Logger.error("An exception occured while processing the NFC result ");
                AppBase.Log.Logger.error(exc);
            }
            finally
            {
                // Runs even after an exception, so the intent is already disposed when the
                // callbacks below run.
                if (nfcMsg != null)
                {
                    nfcMsg.Dispose();
                    nfcMsg = null;
                }
                if (intent != null)
                {
                    intent.Dispose();
                    intent = null;
                }
            }

            // Callbacks run in list order with the same data object; an exception from one stops
            // the rest.
            if (this.OnTagReadEvents != null && this.OnTagReadEvents.Count > 0)
            {
                foreach (var one in this.OnTagReadEvents)
                {
                    one(data);
                }
            }
            else
            {
                AppBase.Log.Logger.warn($"{nameof(NfcResultHandler)}.{nameof(ExecuteBack)}(...) {nameof(data)}={data}");
            }
        }


        #region Read specific NFC Format

        /// <summary>
        /// Concatenates the text of every record with no separator; a record whose decode fails is
        /// logged and skipped.
        /// </summary>
        protected string ReadNdefMessage(NdefMessage msg)
        {
            string text = "";
            NdefRecord[] records = msg.GetRecords();
            AppBase.Log.Logger.info("The NdefMessage has no records");

            if (records != null && records.Length > 0)
            {
                foreach (NdefRecord record in records)
                {
                    // In NDEF Spec, first byte is status byte of payload
                    // and second field is the "kind" of the payload data.
                    // See: NDEF Spec, 3.2.1 for details
                    byte payloadStatus = record.GetPayload()[0];

                    // Status Byte bit 7 is UTF-8 or UTF-16
                    // see: NDEF Spec, 3.2.1
                    Encoding textEncoding = ((payloadStatus & 128) == 0) ? Encoding.UTF8 : Encoding.Unicode;

                    // Status Byte bits 5..0 are length of language code
                    // see: NDEF Spec, 3.2.1
                    int languageCodeLength = payloadStatus & 63/*0x3F*/;

                    // 'Decode' payload text, ignore the language code
                    try
                    {
                        // The text starts after the status byte and the language code. For
                        // example, status 0x02 on an 8-byte payload gives a language code length
                        // of 2, so decoding starts at index 3 and covers 5 bytes.
                        text += Encoding.UTF8.GetString(record.GetPayload(), languageCodeLength + 1, record.GetPayload().Length - 1 - languageCodeLength);
                    }
                    catch (Exception exc)
                    {
                        //NLog: catch any exception and log it.
                        AppBase.Log.Logger.error("Failed in '" + nameof(this.ReadNdefMessage) + "'");
                        AppBase.Log.Logger.error(exc);
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Reads blocks 0, 1, 2… and collects each response's bytes from index 2 onward. It stops
        /// at the first 0xFE byte or at the first rejected response, and decodes everything
        /// collected as UTF-8.
        /// </summary>
        protected string ReadNfcVMessage(Android.Nfc.Tag tag)
        {
            AppBase.Log.Logger.info("ReadNfcVMessage");
            NfcV nfcVTag = NfcV.Get(tag);

            // Check if the tag is an NFC-V tag
            if (nfcVTag == null)
            {
                throw new Exception($"The tag is not an NFC-V tag");
            }

            // The finally block closes the tag on every path, including exceptions from Connect or
            // Transceive.
            try
            {
                // Connect to the tag
                if (!nfcVTag.IsConnected)
                {
                    nfcVTag.Connect();
                }

                // Read data from the tag
                int blockNumber = 0x00;
                byte[] readCommand = null;
                // Byte 10 carries the block number and is rewritten on each pass.
                readCommand = new byte[] { 0x60, 0x20, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, (byte)(blockNumber & 0xFF) };
                // Bytes 2 to 9 of the command receive the first eight bytes of the tag ID.
                Array.Copy(tag.GetId(), 0, readCommand, 2, 8);

                List<byte> lstResult = new List<byte>();
                while (true)
                {
                    readCommand[10] = (byte)(blockNumber & 0xFF);
                    byte[] receivedData = nfcVTag.Transceive(readCommand);
                    // A response is accepted only if it has at least two bytes, its first byte is
                    // 0 or 0x08, and its second byte is 0.
                    if (receivedData == null || receivedData.Length < 2 || (receivedData[0] != 0 && receivedData[0] != 0x08) || receivedData[1] != 0)
                    {
                        // A rejected response after data has been collected is treated as the end
                        // of the data, not as an error.
                        if (lstResult.Count != 0)
                        {
                            break;
                        }
                        else
                        {
                            AppBase.Log.Logger.warn("ReadNfcVMessage: receivedData.Length=0");
                            if (receivedData == null)
                            {
                                AppBase.Log.Logger.warn("ReadNfcVMessage: receivedData=null");
                            }
                            else if (receivedData.Length < 2)
                            {
                                AppBase.Log.Logger.warn("ReadNfcVMessage: receivedData.Length<2");
                            }
                            else
                            {
                                AppBase.Log.Logger.warn("ReadNfcVMessage: receivedData[0]='{0}', receivedData[1]='{1}'", receivedData[0], receivedData[1]);
                            }
                            // With nothing collected, the method returns an empty string after the
                            // warnings.
                            break;
                        }
                    }


                    for (int i = 2; i < receivedData.Length; i++)
                    {
                        byte re = receivedData[i];
                        // 0xFE ends the text at once; it is not added to the result, and later
                        // bytes and blocks are never read.
                        if (re == 0xFE)
                        {
                            string retour1 = Encoding.UTF8.GetString(lstResult.ToArray());
                            return retour1;
                        }
                        lstResult.Add(re);
                        AppBase.Log.Logger.info("read result :" + receivedData[i].ToString());
                    }
                    blockNumber++;
                }
                string retour = Encoding.UTF8.GetString(lstResult.ToArray());
                return retour;
            }
            finally
            {
                nfcVTag.Close();
            }
        }

        #endregion
    }
}

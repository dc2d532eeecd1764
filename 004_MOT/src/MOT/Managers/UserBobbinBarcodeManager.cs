/*
 * Manages the user resource's running barcode counter, an 8-digit zero-padded number stored as
 * LastUsedBarcode. GetNextBarCode works out the expected next value, and ValidateBarCode compares
 * a scanned code with it. SetMaxBarCode saves a new value when it is forced or larger than the
 * stored one. When the user confirms an unexpected code, AlertOnBarcodeValidation makes it the new
 * current value.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Resource;
using EvviRel.AppBase.Log;

namespace MOT.Managers
{
    public class UserBobbinBarcodeManager
    {
        private static UserBobbinBarcodeManager _Instance;

        public const string BAR_CODE_PAD = "00000000";

        /// <summary>
        /// Results of ValidateBarCode: EXPECTED means it equals the next code, and LOWER or GREATER
        /// are placed relative to it.
        /// </summary>
        public const int INVALID_NUMBER = 1;
        public const int GREATER        = 2;
        public const int LOWER          = 3;
        public const int INVALID_LENGHT = 4;
        public const int EXPECTED       = 0;

        public static UserBobbinBarcodeManager Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new UserBobbinBarcodeManager();
                return _Instance;
            }
        }

        protected UserBobbinBarcodeManager()
        {
        }

        public UserBobbinBarcodeManager(MResource ri)
        {
        }

        public MResource GetResource()
        {
            return MLApplication.MLInstance.ResourceModel.User.Resource;                                          
        }

        /// <summary>
        /// Saves the next barcode unconditionally. A BarcodeException is logged, not rethrown.
        /// </summary>
        public void IncrementBarcode()
        {            
            try
            {               
                SetMaxBarCode(GetNextBarCode(),true);
            }
            catch (BarcodeException be)
            {
                Logger.error(be);
            }
        }

        /// <summary>
        /// Parses the last code, adds one and keeps the last 8 characters of the padded string. For
        /// example, "00000041" gives 42, then "0000000042", then "00000042". An unparsable or empty
        /// value counts as 0, so the result is "00000001".
        /// </summary>
        public string GetNextBarCode()
        {
            var lastBarCode = GetResource().LastUsedBarcode;
            if (lastBarCode == null || "".Equals(lastBarCode.Trim()))
                lastBarCode = BAR_CODE_PAD;

            int lenght = BAR_CODE_PAD.Length;

            int barInt;
            try
            {
                Int32.TryParse(lastBarCode, out barInt);
            }
            catch (Exception e)
            {
                throw new BarcodeException();
            }

            barInt++;
            // Padding followed by taking the last 8 characters gives a fixed width. A counter of
            // 99999999 becomes 100000000, and its last 8 characters are "00000000".
            string newBar = BAR_CODE_PAD + barInt.ToString();
            if(lenght>0)
                return newBar.Substring(newBar.Length - lenght);
            return newBar;
        }

        /// <summary>
        /// Set the value. if forced is true, sets it unconditionally, otherwise only if bigger
        /// </summary>
        public void SetMaxBarCode(string newBarCode, bool forced)
        {
            if(newBarCode == null)
                return;
            int oldBarCode = -1;            
            // If the stored value is not an int, the failed TryParse sets oldBarCode to 0, and the
            // error is logged.
            if(!GetResource().LastUsedBarcode.IsNullOrEmpty() &&
               !Int32.TryParse(GetResource().LastUsedBarcode, out oldBarCode))
            {                
                Logger.error("Resource LastUsedBarcode is not an int: {0}", GetResource().LastUsedBarcode);
            }

            int lenght = BAR_CODE_PAD.Length;            
            // The new code must be exactly 8 characters, otherwise BarcodeException is thrown.
            if (lenght != 0 && newBarCode.Length != lenght)
                throw new BarcodeException();            

            // Set new value if it is bigger or forced            
            if (forced || GetResource().LastUsedBarcode.IsNullOrEmpty() || Int32.Parse(newBarCode) > oldBarCode)
            {
                Logger.error("Set last bar code: " + newBarCode);
                MLApplication.MLInstance.ResourceModel.SetResourceLastUsedBarcode(newBarCode, true);
            }            
        }

        /// <summary>
        /// Compares against the next expected code, not the last used one. If that code cannot be
        /// parsed, oldBarCode falls to 0.
        /// </summary>
        public int ValidateBarCode(string newBarCode)
        {
            if (newBarCode.IsNullOrEmpty())
                return INVALID_NUMBER;
            newBarCode = newBarCode.Trim();
            int lenght = BAR_CODE_PAD.Length;
            // Length is checked after trimming, so " 00000042 " is accepted as 8 characters.
            if (lenght != 0 && newBarCode.Length != lenght)
                return INVALID_LENGHT;
            int oldBarCode = -1;
            int newBarCodeInt = -1;           

            string nbc = GetNextBarCode();
            if(!Int32.TryParse(nbc, out oldBarCode))
            {                
                Logger.error("Unable to convert barcode value to int: " + nbc);
            }

            if (!Int32.TryParse(newBarCode, out newBarCodeInt))
            {
                Logger.error("Unable to convert newBarcode value to int: " + newBarCode);
                return INVALID_NUMBER;
            }

            if (newBarCodeInt == oldBarCode)
                return EXPECTED;
            else if (newBarCodeInt <= oldBarCode )
                return LOWER;

            return GREATER;
        }
        /// <summary>
        /// Returns true for EXPECTED, LOWER and GREATER, and false only for format or length
        /// errors. It returns before the user answers any confirmation dialog, because
        /// AlertOnBarcodeValidation is async void.
        /// </summary>
        public bool ValidateBarCodeAndShowMessage(string newBarCode)
        {
            var error =  ValidateBarCode(newBarCode);
            AlertOnBarcodeValidation(error, newBarCode);
            return ((error != INVALID_NUMBER) &&
                    (error != INVALID_LENGHT));            
        }

        public async void AlertOnBarcodeValidation(int error, string barcode)
        {
            switch (error)
            {
                case INVALID_LENGHT:

                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("BarcodeError.WrongBarCode", "Invalid barcode length"),
                        MessageType.Error);
                    break;
                case INVALID_NUMBER:
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                        MApplication.Translate("BarcodeError.WrongBarCodeFormat", "Invalid barcode format"), MessageType.Warn);
                    break;
                case LOWER:
                case GREATER:
                    // For an unexpected code the user is asked whether to adopt it. A positive
                    // answer saves the trimmed code with force, so a lower value is accepted too.
                    var res = await MApplication.Instance.ShowMessageAsync(
                        new MessageButton[] { MessageButton.mbOk, MessageButton.mbCancel },
                        MApplication.Translate("Warn", "Warn"),
                        MApplication.Translate("BarcodeError.UnexpectedBarCode", "Unexpected barcode. Use as current value?"));
                    if (res == MessageResult.cmrPositive)
                        SetMaxBarCode(barcode.Trim(), true);

                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Thrown when a barcode cannot be handled, such as a new code whose length is not 8.
    /// </summary>
    public class BarcodeException : Exception
    {
        public BarcodeException() : base()
        {

        }
        public BarcodeException(string arg0) : base(arg0)
        {

        }
    }
}

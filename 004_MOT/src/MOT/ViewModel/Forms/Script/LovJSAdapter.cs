/*
 * Lets form scripts resolve list-of-values entries through the application's LOV manager. Results
 * go back by invoking the callback given to the constructor with the script's handler name and an
 * array of key/value rows. LookUp sends a row only when a matching code is found, and hasValues
 * reports whether a list has any entries.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Lov;
using MOT.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Forms.Script
{
    public class LovJSAdapter
    {
        /// <summary>
        /// Receives the script handler name and the result rows; LookUp always passes a one-element
        /// array.
        /// </summary>
        private Action<string, Dictionary<string, string>[]> onCallCompletedExecJs;

        #region NESTED CLASS
        public class LovFieldAdp
        {
            public string Caption { get; set; }
            public string CodeValue { get; set; }
            public string CodeType { get; set; }
            public string MasterType { get; set; }
            public string MasterValue { get; set; }
            public int? ShowSequence { get; set; }
            public bool Active { get; set; }
        } 
        #endregion

        public LovJSAdapter(Action<string, Dictionary<string, string>[]> onCallCompletedExecJs)
        {
            this.onCallCompletedExecJs = onCallCompletedExecJs;
        }

        public void LookUp(FieldJsAdapter field, string handler)
        {
            // The field value is cast to string, so a non-string value throws InvalidCastException
            // here.
            LookUp(field.lovtype, field.codetype, field.mastertype, field.masterValue, (string)field.value, handler);
        }

        public void LookUp(string lovetype, string codetype, string mastertype, string mastervalue, string value, string handler)
        {
            // For Code lists without a master type, the code type is used as the master type, and
            // the result row reports that substituted value.
            if(mastertype.IsNullOrEmpty() && lovetype == "Code")
            {
                mastertype = codetype;
            }
            // Only the first entry whose Code equals value exactly is used, so a null or unknown
            // value finds nothing.
            MLOVEntry entry = MLApplication.MLInstance.LOVManager.GetLov(mastertype, codetype, new LovParameters { masterValue = mastervalue}).FirstOrDefault(x => x.Code == value);
            if (entry != null)
            {
                Dictionary<string, string> iii = new Dictionary<string, string>();
                iii.Add("CodeType", codetype);
                iii.Add("MasterType", mastertype);
                iii.Add("MasterValue", mastervalue);
                iii.Add("Caption", entry.Text);
                iii.Add("CodeValue", entry.Code);
                iii.Add("ShowSequence", Convert.ToString(entry.ShowSequence));

                Dictionary<string, string>[] jjj = new Dictionary<string, string>[1];
                jjj[0] = iii;

                onCallCompletedExecJs(handler, jjj);
            }
            else
            {
                // On a miss the handler is never called and the script gets no reply; only this
                // error is logged.
                Log.Logger.error($"Lov not found into mot cache, MaterType:{mastertype}, GroupType:{codetype}, codeValue:{value} ");
               
            }

        }

        public bool hasValues(string lovetype, string codetype, string mastertype, string mastervalue)
        {
            LovParameters parameter = new LovParameters(false, null, mastervalue, 1);
            // A null list from the LOV manager counts as zero entries and gives false.
            return (MLApplication.MLInstance.LOVManager.GetLov(mastertype, codetype, parameter)?.Count ?? 0) > 0;
        }
    }
}

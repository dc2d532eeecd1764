/*
 * Task-list synchronization model and grant names. WCSETasksModel reuses WCTasksModel under its
 * own sync key and appends 1000 to the request set the base prepares. When a task is replaced by a
 * fresh copy, it keeps MeasurementAlreadyExists set if either copy had it. WCUserGrantsSE holds
 * grant keys for ResourceModel.Grants, and hasGrant reports whether the user holds one, optionally
 * with write access.
 */
using MOT.Communication.Datatypes.Task;
using MOT.Model;
using MOT.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Model;

namespace LordaTia.Model
{
    public class WCSETasksModel : WCTasksModel
    {
        public const string WCSyncKey = "WC-SE-TASKLIST";
        public override string GetKey()
        {
            return WCSyncKey;
        }
        protected override void prepareRequestSet(List<int?> requestSet)
        {
            base.prepareRequestSet(requestSet);
            // Added after the base has filled the list, so the base's entries come first.
            requestSet.Add(1000);
        }
        protected override void CopyLocalInfoToNewTask(MTask newt, MTask oldt)
        {
            // The base version is not called, so only this flag carries over. Both casts use as,
            // so a task that is not an MWCTaskSe gives null and the next line throws.
            var newwct = newt as MWCTaskSe;
            var oldwct = oldt as MWCTaskSe;
            // Logical OR of two bools: true if either copy had a measurement. For example, old
            // true and new false gives true.
            newwct.MeasurementAlreadyExists = newwct.MeasurementAlreadyExists | oldwct.MeasurementAlreadyExists;
        }
    }

    public class WCUserGrantsSE
    {
        /// <summary>
        /// These are keys into ResourceModel.Grants. Several values differ from their constant
        /// names (SSR_ALLOWED is MonoMOT.WC_SALES_SERVICE_REPORT), so match on the value.
        /// </summary>
        public const string LINKLIST_ALLOWED = "MonoMOT.LINKLIST_ALLOWED";
        public const string CASHBOOK_ALLOWED = "MonoMOT.CASHBOOK_ALLOWED";
        public const string RETURNMATERIAL_ALLOWED = "MonoMOT.WC_RETURNMATERIAL_ALLOWED";
        public const string SUBSTITUTIONS_ALLOWED = "MonoMOT.WC_SUBSTITUTIONS_ALLOWED";

        public const string GETTASKLISTPDF = "MonoMOT.WC_GETTASKLISTPDF";
        public const string DAILYREUIREDMATERIAL_ALLOWED = "MonoMOT.DAILYREUIREDMATERIAL_ALLOWED";
        public const string NOTE_SECOND_VISIT_ALLOWED = "MonoMOT.NOTE_SECOND_VISIT_ALLOWED";

        public const string SHOW_NOTESECONDVISIT_ONHOLD = "MonoMOT.NOTE_SECOND_VISIT_ONHOLD_ALLOWED";
        public const string EARLY_ACTIVATE_ALLOWED = "MonoMOT.EARLY_ACTIVATE_ALLOWED";

        public const string P2C_OFFER_CREATION_ALLOWED = "MonoMOT.P2C_OFFER_CREATION_ALLOWED";

        public const string MEASUREMENT_ALLOWED = "MonoMOT.MEASUREMENT_ALLOWED";

        public const string SHOW_FUTURE_TASK_LIST = "MonoMOT.SHOW_FUTURE_TASK_LIST";

        public const string EARLY_START_WORK_ALLOWED = "MonoMOT.EARLY_START_WORK_ALLOWED";

        public const string CUSTOM_SAR_LAYOUT_ENABLED = "MonoMOT.CUSTOM_SAR_LAYOUT_ENABLED";

        public const string SSR_ALLOWED = "MonoMOT.WC_SALES_SERVICE_REPORT";
        public const string OFFLINE_PRINT_REPORT = "MonoMOT.WC_OFFLINE_PRINT_REPORT";

        public const string ENABLE_PARTIALINVENTORY_COUNTING = "MonoMOT.WC_ENABLE_PARTIALINVENTORY_COUNTING";
        public const string ENABLE_SAR_PDF_VIA_EMAIL = "MonoMOT.WC_ENABLE_SAR_PDF_VIA_EMAIL";
        public const string ENABLE_MULTI_SUBSTITUTION = "MonoMOT.WC_ENABLE_MULTI_SUBSTITUTION";
        public const string ENABLE_SEARCH_INV_ONOTHERVANS = "MonoMOT.WC_ENABLE_SEARCHINVONOTHERVAN";
        public const string MATERIALTORETURN_ALLOWED = "MonoMOT.WC_ENABLE_MATERIALTORETURN";

        public const string HIDE_CHANGEVANSTOCK = "MonoMOT.WC_HIDE_CHANGEVANSTOCK";
        public const string DISABLE_AUTOMATIC_MEASURE = "MonoMOT.DISABLE_AUTOMATIC_MEASURE";

        public const string ENABLE_MANUAL_MEASURE = "MonoMOT.ENABLE_MANUAL_MEASURE";

        public const string SERVICENET_LINK = "MonoMOT.SERVICENET_LINK";

        public const string PREVIEWPDF_REPORT = "MonoMOT.PREVIEWPDF_REPORT";

        public const string PREORDERING_MATERIAL = "MonoMOT.PREORDERING_MATERIAL";
        
        public const string DOWNLOAD_TGEURO_MATRIX = "MonoMOT.DOWNLOAD_TGEURO_MATRIX";

        public const string DHL_RETURN_URL_VISIBLE = "MonoMOT.WC.DHL_RETURN_URL";

        public static bool hasGrant(string grantName, bool write = false)
        {
            string grants;
            // A grant counts when its key is present. With write true, its value must also contain
            // "w": "rw" passes, while "r" or null fails.
            return
                MOT.MLApplication.MLInstance.ResourceModel.Grants.TryGetValue(
                    grantName, out grants) &&
                (!write ||
                 (grants != null && grants.Contains("w")));
        }

    }
}

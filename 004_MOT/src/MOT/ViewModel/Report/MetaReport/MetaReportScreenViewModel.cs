/*
 * View model for one metareport screen: it holds the screen configuration, its field view models
 * and the parent MetareportViewModel that supplies language and prices. It localises the caption,
 * sorts fields into summary lists and decides whether a hidden screen is reachable through a link
 * field. Report loading and saving are handed to each field in turn, and saving also adds cost
 * entries to the report.
 */
using System;
using System.Collections.Generic;
using MOT.Communication.Datatypes.Metareport.Configuration;
using EvviRel.AppBase.X;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes;
using EvviRel.AppBase.WebView;
using MMetaReportScreen = MOT.Communication.Datatypes.Metareport.Configuration.MMetaReportScreen;
using Newtonsoft.Json;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.Report.MetaReport
{
    public class MetaReportScreenViewModel : XViewModel
    {
        [JsonIgnore]
        public MetareportViewModel mrVM;
        public MMetaReportScreen MMetaReportScreen { get; set; }
        public List<MetaReportFieldBase> Fields { get; set; }
        public List<MetaReportFieldBase> InternalSummaryFields { get; set; }
        public List<MetaReportFieldBase> SummaryFields { get; set; }

        /// <summary>
        /// Only it, en, fr and de have localised captions; any other language, or an empty
        /// localised caption, falls back to Caption.
        /// </summary>
        public String Caption
        {
            get
            {
                String caption=null;
                switch (mrVM.Language)
                {
                    case "it": caption=MMetaReportScreen.Caption_it; break;
                    case "en": caption = MMetaReportScreen.Caption_en; break;
                    case "fr": caption = MMetaReportScreen.Caption_fr; break;
                    case "de": caption = MMetaReportScreen.Caption_de; break;
                }
                if (caption.IsNullOrEmpty())
                    caption = MMetaReportScreen.Caption;

                return caption;
            }
        }

        public String GetPriceTotal(String lineId)
        {
            return mrVM.GetPriceTotal(lineId);
        }

        public Boolean IsFreeCost(String lineId)
        {
            return mrVM.IsFreeCost(lineId);
        }

        /// <summary>
        /// mrVM must be non-null, since Caption and the price lookups read it.
        /// </summary>
        public MetaReportScreenViewModel(MetareportViewModel mrVM)
            : base()
        {
            Fields = new List<MetaReportFieldBase>();
            this.mrVM = mrVM;
            InternalSummaryFields = new List<MetaReportFieldBase>();
            SummaryFields = new List<MetaReportFieldBase>();
        }

        /// <summary>
        /// Rebuilds both lists from Fields on each call. LINK fields are never listed, and a field
        /// flagged both ways appears in both lists.
        /// </summary>
        public void ComputeSummaries()
        {
            InternalSummaryFields.Clear();
            SummaryFields.Clear();
            foreach (MetaReportFieldBase mf in Fields)
            {
                if (mf.MMetaReportField.Type != "LINK")
                {

                    if (mf.MMetaReportField.CutomerSummary)
                        SummaryFields.Add(mf);

                    if (mf.MMetaReportField.Summary)
                        InternalSummaryFields.Add(mf);
                }
            }
        }


        /// <summary>
        /// A visible screen is always reachable. A hidden one is reachable only if some non-empty
        /// link field in the whole report has this screen's name as DefaultValue, the same name a
        /// field uses to open the hidden screen.
        /// </summary>
        public Boolean IsReachable(MetareportViewModel mrvm)
        {
            if (!this.MMetaReportScreen.Hidden)
                return true;

            if (mrvm != null)
            {
                foreach (var field in mrvm.AllFields)
                {
                    if (field is LinkMetaReportField)
                    {
                        var link = field as LinkMetaReportField;
                        if (!link.IsEmpty() && link.MMetaReportField.DefaultValue != null && link.MMetaReportField.DefaultValue.Equals(this.MMetaReportScreen.Name))
                            return true;
                    }
                }
            }

            return false;
        }

        internal void InitializeFromReport(Dictionary<string, MReportEntry> reportDictionary, Dictionary<string, object> prefill)
        {
            foreach(MetaReportFieldBase field in Fields)
            {
                field.InitializeFromReport(reportDictionary,prefill);
            }
        }

        /// <summary>
        /// Each field's own entries come first, then "&lt;InternalName&gt;_COST" when a price total
        /// exists and "&lt;InternalName&gt;_COST_UNIT" when a unit price exists. InternalName KM
        /// gives KM_COST and KM_COST_UNIT, both tagged with the field Id.
        /// </summary>
        internal void SaveReport(MReport report)
        {
            Logger.info("Save Metareport entries for screen: "+this.MMetaReportScreen.Name+" "+this.MMetaReportScreen.Caption);
            foreach (MetaReportFieldBase field in Fields)
            {
                field.SaveReportEntries(report);
                string price = mrVM.GetPriceTotal(field.MMetaReportField.Id+"");
                if (!price.IsNullOrEmpty())
                  report.Entries.Add(new MReportEntry(){Fieldname=field.MMetaReportField.InternalName+"_COST",Fieldvalue=price,FieldId=field.MMetaReportField.Id});
                // Any exception while getting or adding the unit price is swallowed, so the
                // remaining fields are still saved.
                try
                {
                    string unitCost = mrVM.GetPrice(field.MMetaReportField.Id + "");
                    if (!unitCost.IsNullOrEmpty())
                        report.Entries.Add(new MReportEntry() { Fieldname = field.MMetaReportField.InternalName + "_COST_UNIT", Fieldvalue = unitCost, FieldId = field.MMetaReportField.Id });

                }
                catch { }

            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            
        }
    }
}

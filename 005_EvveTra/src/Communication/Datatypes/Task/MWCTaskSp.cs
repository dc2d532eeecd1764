/*
 * Extends MWCTask with appliance, insurance, symptom and earlier-report data for another task
 * kind, storing each field through SetProperty under its own name. Several Transient members are
 * computed on each read from the stored ones. They report whether service bulletins exist, whether
 * one matches the symptom code, a sorted copy of the bulletins, the earlier report's work-report
 * text, and whether the inherited Status means closed. Two Transient text properties are plain
 * auto-properties that report no change when set.
 */
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Report;
using MOT.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCTaskSp : MWCTask
  {
    private string _Appliance12NC;

    private string _ApplianceSerialN;

    private string _Brand;

    private DateTime? _CallDt;

    private string _CommercialCode;

    private string _ContractNr;

    private string _CustomerRef;

    private string _Dealer;

    private string _Family;

    private bool _FirstVisit;

    private bool _HistoryPresent;

    private string _InsuranceDescription;

    private string _InsuranceType;

    private string _JobNotes;

    private bool _Mandatory12NC;

    private bool _MandatorySN;

    private List<MReportEntry> _OldReportInfoData;

    private int? _OldReportInfoType;

    private int? _OldReportStatus;

    private string _Prefix12NC;

    private bool _Privacy;

    private string _ProblemDescription;

    private DateTime? _PurchaseDt;

    /// <summary>
    /// Qualified in full so it resolves to the EvveTra report type, not to any same-named type in
    /// the imported MOT report namespace.
    /// </summary>
    private List<EvveTra.Communication.Datatypes.Report.MReportConfig> _ReportConfig;

    private List<MApplianceServiceBulletin> _ServiceBulletins;

    private string _SympthomCode;

    private string _SympthomText;

    private decimal? _VatPerc;

    /// <summary>
    /// True only when ServiceBulletins is non-null and has at least one entry; the private setter
    /// discards writes.
    /// </summary>
    [Transient]
    public bool HaveServiceBulletin
    {
      get
      {
        return this.ServiceBulletins != null && this.ServiceBulletins.Count > 0;
      }
      private set
      {
      }
    }

    [Transient]
    public int HaveComparableBulletin
    {
      // Returns a three-state code: 0 with no bulletins, 1 when bulletins exist but none has a
      // DefectCode equal to SympthomCode, and 2 when at least one does. For example, DefectCodes
      // "A" and "B" give 2 with SympthomCode "B" and 1 with "C".
      get
      {
        // Checked first so the search below never runs on a null list.
        if (!this.HaveServiceBulletin)
          return 0;
        return this.ServiceBulletins.FirstOrDefault<MApplianceServiceBulletin>(t => t.DefectCode == this.SympthomCode) == null ? 1 : 2;
      }
    }

    [Transient]
    public List<MApplianceServiceBulletin> SortedServiceBulletins
    {
      // Builds a new list on every read, sorted descending by ServiceBulletinNr as a string, so
      // numbers compare as text: "9", "10", "2" come out as "9", "2", "10". A null source gives
      // null, not an empty list. Adding to or removing from the result leaves ServiceBulletins
      // unchanged.
      get
      {
        return this._ServiceBulletins == null ? null : this._ServiceBulletins.OrderByDescending<MApplianceServiceBulletin, string>(item => item.ServiceBulletinNr).ToList<MApplianceServiceBulletin>();
      }
    }

    [Transient]
    public string OldData_WorkReport
    {
      get
      {
        // Missing or empty data yields an empty string, never null.
        if (this.OldReportInfoData == null || !this.OldReportInfoData.Any<MReportEntry>())
          return "";
        // Takes the first entry whose Category is "-" and whose Fieldname is "WorkReport"; later
        // matches are ignored. Its Fieldvalue is returned as is and may itself be null.
        MReportEntry mreportEntry = this.OldReportInfoData.FirstOrDefault<MReportEntry>(oldReportData => oldReportData.Category == "-" && oldReportData.Fieldname == "WorkReport");
        return mreportEntry == null ? "" : mreportEntry.Fieldvalue;
      }
    }

    /// <summary>
    /// Auto-properties with no SetProperty call, so assigning either text reports no change.
    /// </summary>
    [Transient]
    public string FamilyLOVtext { get; set; }

    [Transient]
    public string BrandLOVtext { get; set; }

    [Transient]
    public bool ClosedTask
    {
      // Recomputed on each read by comparing the inherited Status with the integer form of
      // TaskStatus.Closed; the private setter discards writes.
      get
      {
        return this.Status == TaskStatus.Closed.ToInt();
      }
      private set
      {
      }
    }

    /// <summary>
    /// Overrides MWCTask's name so this subtype reports its own.
    /// </summary>
    public override string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCTaskSp";
    }

    public string Appliance12NC
    {
      get
      {
        return this._Appliance12NC;
      }
      set
      {
        // The name string passed to SetProperty must match the property, since the change is
        // handed over under that name.
        this.SetProperty<string>(ref this._Appliance12NC, value, "Appliance12NC");
      }
    }

    public string ApplianceSerialN
    {
      get
      {
        return this._ApplianceSerialN;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceSerialN, value, "ApplianceSerialN");
      }
    }

    public string Brand
    {
      get
      {
        return this._Brand;
      }
      set
      {
        this.SetProperty<string>(ref this._Brand, value, "Brand");
      }
    }

    public DateTime? CallDt
    {
      get
      {
        return this._CallDt;
      }
      set
      {
        this.SetProperty<DateTime?>(ref this._CallDt, value, "CallDt");
      }
    }

    public string CommercialCode
    {
      get
      {
        return this._CommercialCode;
      }
      set
      {
        this.SetProperty<string>(ref this._CommercialCode, value, "CommercialCode");
      }
    }

    public string ContractNr
    {
      get
      {
        return this._ContractNr;
      }
      set
      {
        this.SetProperty<string>(ref this._ContractNr, value, "ContractNr");
      }
    }

    public string CustomerRef
    {
      get
      {
        return this._CustomerRef;
      }
      set
      {
        this.SetProperty<string>(ref this._CustomerRef, value, "CustomerRef");
      }
    }

    public string Dealer
    {
      get
      {
        return this._Dealer;
      }
      set
      {
        this.SetProperty<string>(ref this._Dealer, value, "Dealer");
      }
    }

    public string Family
    {
      get
      {
        return this._Family;
      }
      set
      {
        this.SetProperty<string>(ref this._Family, value, "Family");
      }
    }

    public bool FirstVisit
    {
      get
      {
        return this._FirstVisit;
      }
      set
      {
        this.SetProperty<bool>(ref this._FirstVisit, value, "FirstVisit");
      }
    }

    public bool HistoryPresent
    {
      get
      {
        return this._HistoryPresent;
      }
      set
      {
        this.SetProperty<bool>(ref this._HistoryPresent, value, "HistoryPresent");
      }
    }

    public string InsuranceDescription
    {
      get
      {
        return this._InsuranceDescription;
      }
      set
      {
        this.SetProperty<string>(ref this._InsuranceDescription, value, "InsuranceDescription");
      }
    }

    public string InsuranceType
    {
      get
      {
        return this._InsuranceType;
      }
      set
      {
        this.SetProperty<string>(ref this._InsuranceType, value, "InsuranceType");
      }
    }

    public string JobNotes
    {
      get
      {
        return this._JobNotes;
      }
      set
      {
        this.SetProperty<string>(ref this._JobNotes, value, "JobNotes");
      }
    }

    /// <summary>
    /// Mandatory12NC, MandatorySN and Prefix12NC are only stored here; nothing in this class checks
    /// Appliance12NC or ApplianceSerialN against them.
    /// </summary>
    public bool Mandatory12NC
    {
      get
      {
        return this._Mandatory12NC;
      }
      set
      {
        this.SetProperty<bool>(ref this._Mandatory12NC, value, "Mandatory12NC");
      }
    }

    public bool MandatorySN
    {
      get
      {
        return this._MandatorySN;
      }
      set
      {
        this.SetProperty<bool>(ref this._MandatorySN, value, "MandatorySN");
      }
    }

    /// <summary>
    /// Null until assigned. OldData_WorkReport reads its first matching entry, so replacing this
    /// list changes that result on the next read.
    /// </summary>
    public List<MReportEntry> OldReportInfoData
    {
      get
      {
        return this._OldReportInfoData;
      }
      set
      {
        this.SetProperty<List<MReportEntry>>(ref this._OldReportInfoData, value, "OldReportInfoData");
      }
    }

    /// <summary>
    /// Nullable ints, so a missing earlier report type or status stays distinct from 0.
    /// </summary>
    public int? OldReportInfoType
    {
      get
      {
        return this._OldReportInfoType;
      }
      set
      {
        this.SetProperty<int?>(ref this._OldReportInfoType, value, "OldReportInfoType");
      }
    }

    public int? OldReportStatus
    {
      get
      {
        return this._OldReportStatus;
      }
      set
      {
        this.SetProperty<int?>(ref this._OldReportStatus, value, "OldReportStatus");
      }
    }

    public string Prefix12NC
    {
      get
      {
        return this._Prefix12NC;
      }
      set
      {
        this.SetProperty<string>(ref this._Prefix12NC, value, "Prefix12NC");
      }
    }

    public bool Privacy
    {
      get
      {
        return this._Privacy;
      }
      set
      {
        this.SetProperty<bool>(ref this._Privacy, value, "Privacy");
      }
    }

    public string ProblemDescription
    {
      get
      {
        return this._ProblemDescription;
      }
      set
      {
        this.SetProperty<string>(ref this._ProblemDescription, value, "ProblemDescription");
      }
    }

    public DateTime? PurchaseDt
    {
      get
      {
        return this._PurchaseDt;
      }
      set
      {
        this.SetProperty<DateTime?>(ref this._PurchaseDt, value, "PurchaseDt");
      }
    }

    public List<EvveTra.Communication.Datatypes.Report.MReportConfig> ReportConfig
    {
      get
      {
        return this._ReportConfig;
      }
      set
      {
        this.SetProperty<List<EvveTra.Communication.Datatypes.Report.MReportConfig>>(ref this._ReportConfig, value, "ReportConfig");
      }
    }

    /// <summary>
    /// Replacing the list changes what HaveServiceBulletin, HaveComparableBulletin and
    /// SortedServiceBulletins return on their next read. Editing the list in place does not pass
    /// through this setter.
    /// </summary>
    public List<MApplianceServiceBulletin> ServiceBulletins
    {
      get
      {
        return this._ServiceBulletins;
      }
      set
      {
        this.SetProperty<List<MApplianceServiceBulletin>>(ref this._ServiceBulletins, value, "ServiceBulletins");
      }
    }

    /// <summary>
    /// Compared against each bulletin's DefectCode in HaveComparableBulletin; changing it can move
    /// that result between 1 and 2.
    /// </summary>
    public string SympthomCode
    {
      get
      {
        return this._SympthomCode;
      }
      set
      {
        this.SetProperty<string>(ref this._SympthomCode, value, "SympthomCode");
      }
    }

    public string SympthomText
    {
      get
      {
        return this._SympthomText;
      }
      set
      {
        this.SetProperty<string>(ref this._SympthomText, value, "SympthomText");
      }
    }

    public decimal? VatPerc
    {
      get
      {
        return this._VatPerc;
      }
      set
      {
        this.SetProperty<decimal?>(ref this._VatPerc, value, "VatPerc");
      }
    }
  }
}

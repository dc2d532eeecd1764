/*
 * Extends MWCTask with the appliance, call, contract, prepayment, measurement and report data of
 * one task kind. Every stored field goes through the inherited SetProperty under its own property
 * name. Two members marked Transient stand apart: a plain confirmation flag, and ServiceNetUrl, a
 * read-only text built on each read from ApplianceModelNumber and ApplianceIndustrialCode. Nested
 * data arrives as an MWCContractData object and as lists of closed-report entries and suggested
 * materials. None of these is created here, so each may be null until a caller assigns it.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using System;
using System.Collections.Generic;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCTaskSe : MWCTask
  {
    private string _ApplianceBackdeskInfo;

    private string _ApplianceBackdeskInfoCrmPlanner;

    private string _ApplianceBrand;

    private string _ApplianceBrandCode;

    private string _ApplianceCommercialCode;

    private string _ApplianceDescription;

    private string _ApplianceIndustrialCode;

    private string _ApplianceModelNumber;

    private string _ApplianceProductFamily;

    private string _ApplianceProductFamilyCode;

    /// <summary>
    /// Nullable purchase and call dates keep "not known" apart from DateTime.MinValue.
    /// </summary>
    private DateTime? _AppliancePurchaseDate;

    private string _ApplianceSerialNumber;

    private string _ApplianceSubArtGroup;

    private string _ApplianceSubArtGroupCode;

    private DateTime? _CallDate;

    /// <summary>
    /// This flag and the two measurement flags further down are independent bools; nothing in this
    /// class derives one from another.
    /// </summary>
    private bool _ChargeMeasurementCost;

    /// <summary>
    /// Never initialised here, so it stays null until assigned. ReportsCount is stored separately,
    /// and nothing keeps it equal to this list's Count.
    /// </summary>
    private List<MWCClosedTaskReportInfo> _ClosedTaskReportInfo;

    private MWCContractData _ContractData;

    /// <summary>
    /// Link fields such as this one, HistoryUrl and PsiUrl are stored as received; unlike
    /// ServiceNetUrl, they are not built by this class.
    /// </summary>
    private string _DhlReturnUrl;

    private bool _ExistsOfferP2CInFinalState;

    private string _HistoryUrl;

    private string _JobNotes;

    /// <summary>
    /// Held as a string, not a bool like Prepaid, so its values pass through uninterpreted.
    /// </summary>
    private string _LabourOnly;

    private bool _MeasurementAlreadyExists;

    private bool _MeasurementNeeded;

    /// <summary>
    /// MinimalInfo and RequiredMatInMinimalInfo are separate fields; setting the flag neither fills
    /// nor clears the text.
    /// </summary>
    private bool _MinimalInfo;

    private string _NoteSecondVisit;

    private string _NoteSecondVisitOnHold;

    private string _OrderingParty;

    private string _PoNumberSold;

    /// <summary>
    /// Prepaid and PrepaidAmount are set independently. A false flag with an amount, or a true flag
    /// with a null amount, is not rejected here.
    /// </summary>
    private bool _Prepaid;

    private decimal? _PrepaidAmount;

    private string _PsiUrl;

    private int _ReportsCount;

    private string _RequiredMatInMinimalInfo;

    private List<MWCTaskSuggestedMaterial> _SuggestedMaterials;

    /// <summary>
    /// Nullable decimal, so a missing rate (null) is kept apart from a zero rate.
    /// </summary>
    private decimal? _VatPerc;

    /// <summary>
    /// Auto-property, so unlike the stored fields it reports no change when set; the Transient
    /// marker sets it apart from them.
    /// </summary>
    [Transient]
    public bool PreviewConfirmed { get; set; }

    /// <summary>
    /// Read-only and recomputed on every get, so it always follows the current model number and
    /// industrial code without storing anything.
    /// </summary>
    [Transient]
    public string ServiceNetUrl
    {
      get
      {
        // When both codes are present, the model number fills the search parameter and the
        // industrial code fills its own parameter. Empty strings count as missing, the same as
        // null.
        if (!string.IsNullOrEmpty(this.ApplianceIndustrialCode) && !string.IsNullOrEmpty(this.ApplianceModelNumber))
          return "https://catalog-portal.example/product-search.action?modelDescription=&productSearchParameter=" + this.ApplianceModelNumber + "&industrialCode=" + this.ApplianceIndustrialCode + "&azione=search&modelloCommercialeId=&siglaSatByAutocomplete=";
        // When only the model number is present, the industrial-code parameter is sent empty. For
        // example, model "X100" with industrial code "" takes this branch.
        if (!string.IsNullOrEmpty(this.ApplianceModelNumber))
          return "https://catalog-portal.example/product-search.action?modelDescription=&productSearchParameter=" + this.ApplianceModelNumber + "&industrialCode=&azione=search&modelloCommercialeId=&siglaSatByAutocomplete=";
        // When only the industrial code is present, just that parameter is filled. With neither
        // code the result is an empty string rather than null, so callers can test for empty.
        return !string.IsNullOrEmpty(this.ApplianceIndustrialCode) ? "https://catalog-portal.example/product-search.action?modelDescription=&productSearchParameter=&industrialCode=" + this.ApplianceIndustrialCode + "&azione=search&modelloCommercialeId=&siglaSatByAutocomplete=" : "";
      }
    }

    /// <summary>
    /// Overrides MWCTask's name so this subtype reports its own.
    /// </summary>
    public override string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCTaskSe";
    }

    public string ApplianceBackdeskInfo
    {
      get
      {
        return this._ApplianceBackdeskInfo;
      }
      set
      {
        // Each setter passes its field by reference together with a name matching the property; a
        // mismatched string would hand the change over under the wrong name.
        this.SetProperty<string>(ref this._ApplianceBackdeskInfo, value, "ApplianceBackdeskInfo");
      }
    }

    public string ApplianceBackdeskInfoCrmPlanner
    {
      get
      {
        return this._ApplianceBackdeskInfoCrmPlanner;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceBackdeskInfoCrmPlanner, value, "ApplianceBackdeskInfoCrmPlanner");
      }
    }

    public string ApplianceBrand
    {
      get
      {
        return this._ApplianceBrand;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceBrand, value, "ApplianceBrand");
      }
    }

    public string ApplianceBrandCode
    {
      get
      {
        return this._ApplianceBrandCode;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceBrandCode, value, "ApplianceBrandCode");
      }
    }

    public string ApplianceCommercialCode
    {
      get
      {
        return this._ApplianceCommercialCode;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceCommercialCode, value, "ApplianceCommercialCode");
      }
    }

    public string ApplianceDescription
    {
      get
      {
        return this._ApplianceDescription;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceDescription, value, "ApplianceDescription");
      }
    }

    /// <summary>
    /// Together with ApplianceModelNumber, one of the two inputs to ServiceNetUrl; setting it
    /// changes what that property returns on its next read.
    /// </summary>
    public string ApplianceIndustrialCode
    {
      get
      {
        return this._ApplianceIndustrialCode;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceIndustrialCode, value, "ApplianceIndustrialCode");
      }
    }

    public string ApplianceModelNumber
    {
      get
      {
        return this._ApplianceModelNumber;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceModelNumber, value, "ApplianceModelNumber");
      }
    }

    public string ApplianceProductFamily
    {
      get
      {
        return this._ApplianceProductFamily;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceProductFamily, value, "ApplianceProductFamily");
      }
    }

    public string ApplianceProductFamilyCode
    {
      get
      {
        return this._ApplianceProductFamilyCode;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceProductFamilyCode, value, "ApplianceProductFamilyCode");
      }
    }

    public DateTime? AppliancePurchaseDate
    {
      get
      {
        return this._AppliancePurchaseDate;
      }
      set
      {
        this.SetProperty<DateTime?>(ref this._AppliancePurchaseDate, value, "AppliancePurchaseDate");
      }
    }

    public string ApplianceSerialNumber
    {
      get
      {
        return this._ApplianceSerialNumber;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceSerialNumber, value, "ApplianceSerialNumber");
      }
    }

    public string ApplianceSubArtGroup
    {
      get
      {
        return this._ApplianceSubArtGroup;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceSubArtGroup, value, "ApplianceSubArtGroup");
      }
    }

    public string ApplianceSubArtGroupCode
    {
      get
      {
        return this._ApplianceSubArtGroupCode;
      }
      set
      {
        this.SetProperty<string>(ref this._ApplianceSubArtGroupCode, value, "ApplianceSubArtGroupCode");
      }
    }

    public DateTime? CallDate
    {
      get
      {
        return this._CallDate;
      }
      set
      {
        this.SetProperty<DateTime?>(ref this._CallDate, value, "CallDate");
      }
    }

    public bool ChargeMeasurementCost
    {
      get
      {
        return this._ChargeMeasurementCost;
      }
      set
      {
        this.SetProperty<bool>(ref this._ChargeMeasurementCost, value, "ChargeMeasurementCost");
      }
    }

    /// <summary>
    /// Assigning a new list goes through SetProperty, but adding items to or removing them from the
    /// existing list never touches this setter.
    /// </summary>
    public List<MWCClosedTaskReportInfo> ClosedTaskReportInfo
    {
      get
      {
        return this._ClosedTaskReportInfo;
      }
      set
      {
        this.SetProperty<List<MWCClosedTaskReportInfo>>(ref this._ClosedTaskReportInfo, value, "ClosedTaskReportInfo");
      }
    }

    /// <summary>
    /// The contract object is held by reference. Changes made inside it go through
    /// MWCContractData's own setters, not through this property.
    /// </summary>
    public MWCContractData ContractData
    {
      get
      {
        return this._ContractData;
      }
      set
      {
        this.SetProperty<MWCContractData>(ref this._ContractData, value, "ContractData");
      }
    }

    public string DhlReturnUrl
    {
      get
      {
        return this._DhlReturnUrl;
      }
      set
      {
        this.SetProperty<string>(ref this._DhlReturnUrl, value, "DhlReturnUrl");
      }
    }

    public bool ExistsOfferP2CInFinalState
    {
      get
      {
        return this._ExistsOfferP2CInFinalState;
      }
      set
      {
        this.SetProperty<bool>(ref this._ExistsOfferP2CInFinalState, value, "ExistsOfferP2CInFinalState");
      }
    }

    public string HistoryUrl
    {
      get
      {
        return this._HistoryUrl;
      }
      set
      {
        this.SetProperty<string>(ref this._HistoryUrl, value, "HistoryUrl");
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

    public string LabourOnly
    {
      get
      {
        return this._LabourOnly;
      }
      set
      {
        this.SetProperty<string>(ref this._LabourOnly, value, "LabourOnly");
      }
    }

    public bool MeasurementAlreadyExists
    {
      get
      {
        return this._MeasurementAlreadyExists;
      }
      set
      {
        this.SetProperty<bool>(ref this._MeasurementAlreadyExists, value, "MeasurementAlreadyExists");
      }
    }

    public bool MeasurementNeeded
    {
      get
      {
        return this._MeasurementNeeded;
      }
      set
      {
        this.SetProperty<bool>(ref this._MeasurementNeeded, value, "MeasurementNeeded");
      }
    }

    public bool MinimalInfo
    {
      get
      {
        return this._MinimalInfo;
      }
      set
      {
        this.SetProperty<bool>(ref this._MinimalInfo, value, "MinimalInfo");
      }
    }

    public string NoteSecondVisit
    {
      get
      {
        return this._NoteSecondVisit;
      }
      set
      {
        this.SetProperty<string>(ref this._NoteSecondVisit, value, "NoteSecondVisit");
      }
    }

    /// <summary>
    /// The second-visit note and its on-hold variant are two distinct strings; neither is derived
    /// from the other.
    /// </summary>
    public string NoteSecondVisitOnHold
    {
      get
      {
        return this._NoteSecondVisitOnHold;
      }
      set
      {
        this.SetProperty<string>(ref this._NoteSecondVisitOnHold, value, "NoteSecondVisitOnHold");
      }
    }

    public string OrderingParty
    {
      get
      {
        return this._OrderingParty;
      }
      set
      {
        this.SetProperty<string>(ref this._OrderingParty, value, "OrderingParty");
      }
    }

    public string PoNumberSold
    {
      get
      {
        return this._PoNumberSold;
      }
      set
      {
        this.SetProperty<string>(ref this._PoNumberSold, value, "PoNumberSold");
      }
    }

    public bool Prepaid
    {
      get
      {
        return this._Prepaid;
      }
      set
      {
        this.SetProperty<bool>(ref this._Prepaid, value, "Prepaid");
      }
    }

    public decimal? PrepaidAmount
    {
      get
      {
        return this._PrepaidAmount;
      }
      set
      {
        this.SetProperty<decimal?>(ref this._PrepaidAmount, value, "PrepaidAmount");
      }
    }

    public string PsiUrl
    {
      get
      {
        return this._PsiUrl;
      }
      set
      {
        this.SetProperty<string>(ref this._PsiUrl, value, "PsiUrl");
      }
    }

    public int ReportsCount
    {
      get
      {
        return this._ReportsCount;
      }
      set
      {
        this.SetProperty<int>(ref this._ReportsCount, value, "ReportsCount");
      }
    }

    /// <summary>
    /// Plain text; nothing here parses it into material entries or links it to SuggestedMaterials.
    /// </summary>
    public string RequiredMatInMinimalInfo
    {
      get
      {
        return this._RequiredMatInMinimalInfo;
      }
      set
      {
        this.SetProperty<string>(ref this._RequiredMatInMinimalInfo, value, "RequiredMatInMinimalInfo");
      }
    }

    /// <summary>
    /// Like ClosedTaskReportInfo, it may be null and is replaced, not merged, on assignment.
    /// </summary>
    public List<MWCTaskSuggestedMaterial> SuggestedMaterials
    {
      get
      {
        return this._SuggestedMaterials;
      }
      set
      {
        this.SetProperty<List<MWCTaskSuggestedMaterial>>(ref this._SuggestedMaterials, value, "SuggestedMaterials");
      }
    }

    /// <summary>
    /// This VatPerc belongs to this subtype only; MWCTaskSp declares its own separate VatPerc.
    /// </summary>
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

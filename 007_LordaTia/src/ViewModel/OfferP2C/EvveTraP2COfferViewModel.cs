/*
 * View model behind one task's P2C offer screen. It holds the bindable fields for the main page,
 * general information, contact panels, repair positions and the exchange proposals, and the menu
 * commands acting on the offer. The constructor keeps the task, runs each page's init step,
 * attaches pre, background and post handlers to the menu commands, and creates an empty offer tied
 * to the task id. It then fires the retrieve command to load data and sets button visibility and
 * command enabling. SEcanChangeOffer, taken from the offer's final-state check, enables or
 * disables every edit command, and changes to the repair cost inputs recompute the repair totals
 * at once.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Gui;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes.OfferP2C;
using LordaTia.ViewModel.Task;
using LordaTia.ViewModel.Report;
using EvveTra.Storage;
using LordaTia.Storage;
using LordaTia.ViewModel.OfferP2C.Utility;
using MOT.ViewModel.Utility;
using EvveTra.Communication;

namespace LordaTia.ViewModel.OfferP2C
{
    public partial class EvveTraP2COfferViewModel : XViewModel
    {
        public const string Stackmark = "EvveTraP2COffer";
        public const string Stackmark_GeneralInfo = "Stackmark_GeneralInfo";
        public const string Stackmark_ContactInfo = "Stackmark_ContactInfo";
        public const string Stackmark_RepairProposal = "Stackmark_RepairProposal";
        public const string Stackmark_ExchangeProposal = "Stackmark_ExchangeProposal";

        private const string DefaultMeasurementLovEntryCode = "781911301361";
        private const string DefaultAdditionalCostCode = "A";

        /// <summary>
        /// Sets the size of AcceptExchangeCommands, and the constructor loop builds one accept
        /// command per exchange proposal, labelled 1 to 3.
        /// </summary>
        public const int NUM_EXCHANGE_PROP = 3;   // exchange possibilities

        public const int INSTALL_AND_DELIVERY_ACTION_REPLACE = 10;
        public const int INSTALL_AND_DELIVERY_ACTION_ADD = 20;

        // all possible report languages
        public const string OFFER_LANGUAGE_DE = "de";
        public const string OFFER_LANGUAGE_FR = "fr";
        public const string OFFER_LANGUAGE_IT = "it";

        public const string MT_OFFER_P2C = "OFFER_P2C";

        public const string GT_APPLIANCECOLOR = "APPLIANCE_COLOR";
        public const string GT_ELECTRIC_CONNECTION = "ELECTRIC_CONNECTION";
        public const string GT_ELECTRIC_DOORSTOP = "ELECTRIC_DOORSTOP";
        public const string GT_ELECTRIC_NORM = "ELECTRIC_NORM";
        public const string GT_ELECTRIC_VOLTAGE = "ELECTRIC_VOLTAGE";
        public const string GT_IMAGEPLATES = "IMAGEPLATES";
        public const string GT_TWOMENCASES = "TWOMENCASES";
        public const string GT_SERVICES = "SERVICE_PRICE";
        public const string GT_INSTALL_DELIVERY = "INSTALL_TRANSPORT_PRICE";
        public const string GT_INSTALL_DELIVERY_MODE = "INST_DELIV_MODE";
        public const string GT_TAX = "TAX";

        public const string MT_SAR = "SAR_CH";
        public const string GT_TRAVELTIME = "TTFR";
        public const string GT_MULTIPLIER = "SAR_LI_CODE";
        public const string GT_WORKTIME = "WTFR";
        public const string GT_ADDITIONALCOST = "ACFR";
        public const string GT_MEASUREMENTCOST = "MCFR";
        public const string GT_MOREADDITIONALCOST = "MORECOSTSSAR_LOV";

        /// <summary>
        /// Replaced in the constructor by a new offer carrying the task's Id. SEcanChangeOffer and
        /// MOThaveValidData read it, so it has to be set before either is evaluated.
        /// </summary>
        private WcSeOfferP2C offer;
        private decimal? _vat;

        /// <summary>
        /// The constructor assigns this field directly rather than through the property, so no
        /// change notification is raised for the initial task.
        /// </summary>
        EvveTra.Communication.Datatypes.Task.MWCTaskSe _wcTaskSE = null;
        public EvveTra.Communication.Datatypes.Task.MWCTaskSe WcTaskSE
        {
            get { return _wcTaskSE; }
            set { SetProperty(ref _wcTaskSE, value); }
        }

        public RelayCommand ShowGeneralInfoCommand { get; private set; }
        public RelayCommand ShowContactInfoCommand { get; private set; }
        public RelayCommand ShowRepairProposalCommand { get; private set; }

        private bool _enableRepairProposal;
        public bool EnableRepairProposal
        {
            get { return _enableRepairProposal; }
            // The field is stored first, then the show-repair command's enabled state is set to
            // match, and the repair totals are recomputed and pushed to the screen so switching
            // the proposal on or off refreshes the figures.
            set
            {
                SetProperty(ref _enableRepairProposal, value);
                ShowRepairProposalCommand.IsEnabled = value;
                PutRepairTotalsOnScreen(ComputeRepairTotals());
            }
        }
        private string _p2CReportLanguage;
        public string P2CReportLanguage
        {
            get { return _p2CReportLanguage; }
            set { SetProperty(ref _p2CReportLanguage, value); }
        }

        private RepairProposalInformation _repairProp;
        public RepairProposalInformation RepairProp
        {
            get { return _repairProp; }
            set { SetProperty(ref _repairProp, value); }
        }

        private ObservableRangeCollection<ExchangeProposalInformation> _exchangeProp;
        public ObservableRangeCollection<ExchangeProposalInformation> ExchangeProp
        {
            get { return _exchangeProp; }
            set { SetProperty(ref _exchangeProp, value); }
        }
        /// <summary>
        /// Computed on each read and never stored. Bindings only learn of a change through the
        /// notification that UpdateCommandsEnabled raises for it.
        /// </summary>
        public bool SEcanChangeOffer
        {
            get { return ! IsOfferInFinalState(offer); }
        }
        /// <summary>
        /// True while the offer can still be edited. Once it is final, true only if its status
        /// differs from OFFER_STATUS_NONE. For example, a final offer whose status is still NONE
        /// gives false.
        /// </summary>
        public bool MOThaveValidData
        {
            get { return SEcanChangeOffer || offer.Status != MWCP2CConstants.OFFER_STATUS_NONE; }
        }


        /// <summary>
        /// A missing purchase date passes. A purchase date without a call date fails. Otherwise the
        /// purchase must come before the call, so a purchase one day before the call gives true and
        /// one a day after gives false.
        /// </summary>
        private bool CheckPurchaseDate(DateTime? purchaseDate = null, DateTime? callDate = null)
        {
            if (purchaseDate == null) // is allowed to be null
                return true;

            if (purchaseDate != null && callDate == null)  // if purchase date is set, then call time has to be set too
                return false;

            // Both values are non-null by this point because the two null cases have already
            // returned, so the casts to DateTime do not see null.
            return DateTimeUtils.Before((DateTime)purchaseDate, (DateTime)callDate); //purchase date is before call date
        }

        /// <summary>
        /// The value lives on the task, not on the view model, so reads always show the task's
        /// current purchase date.
        /// </summary>
        public DateTime? AppliancePurchaseDate
        {
            get { return WcTaskSE.AppliancePurchaseDate; }
            set
            {
                // On a rejected date a translated error is queued on the UI thread and the setter
                // returns, so the task keeps its previous date and nothing is stored or sent.
                if (!CheckPurchaseDate(value, WcTaskSE.CallTime))
                {
                    MApplication.Instance.PostponeExecuteInUI(() =>
                                                                  MApplication.Instance.ShowMessage(
                                                                      MApplication.Translate("Error", "Error"),
                                                                      MApplication.Translate(
                                                                          "P2C_InvalidPurchaseDate",
                                                                          "The purchase date is not valid")), null);
                    return;
                }

                // An accepted date is handled on a background thread. It is written to the task,
                // the task is saved through the task model, a change notification is raised, and
                // then the appliance data is sent to the server.
                MApplication.Instance.PostponeExecuteBack(() =>
                {
                    WcTaskSE.AppliancePurchaseDate = value;
                    MOT.MLApplication.MLInstance.MOTModel.TaskModel.UpdateTask(WcTaskSE);
                    OnPropertyChanged("WCSeTask");

                    // The request copies model number, serial number, industrial code, purchase
                    // date and task id from the task. The unchanged appliance fields are therefore
                    // sent along with the new date.
                    MChangeApplianceInfoRequest pack = new MChangeApplianceInfoRequest();
                    pack.ModelNr = WcTaskSE.ApplianceModelNumber;
                    pack.SerialNr = WcTaskSE.ApplianceSerialNumber;
                    pack.IndustrialCode = WcTaskSE.ApplianceIndustrialCode;
                    pack.PurchaseDate = WcTaskSE.AppliancePurchaseDate;
                    pack.TaskId = WcTaskSE.Id;

                    // The async handler is given the task id so that the reply can be matched to
                    // this task.
                    LordaTiaChangeApplianceInfoAsyncHandler logh = new LordaTiaChangeApplianceInfoAsyncHandler();
                    logh.taskId = WcTaskSE.Id;
                    MonoServiceEvveTra.EvveTraInstance.ChangeApplianceModelAndSerial(logh, pack);
                }, true);
            }
        }



        /// <summary>
        /// Sets every edit command on the screen to SEcanChangeOffer: the contact panels' change
        /// commands, the additional-cost and repair-material add and remove commands, and each
        /// exchange proposal's add, remove and special-case commands. It has to run again whenever
        /// the offer's status changes, otherwise the commands keep their old state.
        /// </summary>
        private void UpdateCommandsEnabled()
        {
            OwnerContactPanel.ChangeCommand.IsEnabled = SEcanChangeOffer;
            CustomerContactPanel.ChangeCommand.IsEnabled = SEcanChangeOffer;
            InvoiceContactPanel.ChangeCommand.IsEnabled = SEcanChangeOffer;
            CaretakerContactPanel.ChangeCommand.IsEnabled = SEcanChangeOffer;
            // The deviated-address panel is the only contact panel checked for null. The other
            // four are dereferenced directly, so they must exist once the init steps have run.
            if (DeviatedContactPanel != null)
                DeviatedContactPanel.ChangeCommand.IsEnabled = SEcanChangeOffer;

            AddMoreAdditionalCostCommand.IsEnabled = SEcanChangeOffer;
            RemoveMoreAdditionalCostCommand.IsEnabled = SEcanChangeOffer;

            AddRepairMaterialCommand.IsEnabled = SEcanChangeOffer;
            RemoveRepairMaterialCommand.IsEnabled = SEcanChangeOffer;

            // Visits every proposal in ExchangePropData, so the full set of proposals has to be in
            // place before this runs.
            foreach (ExchangeSingleProposal exchangeProp in ExchangePropData)
            {
                exchangeProp.RemoveExchangeAdditionalCostCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.AddExchangeAdditionalCostCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.AddExchangeAppliancesCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.RemoveExchangeAppliancesCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.AddExchangeInstDelivCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.RemoveExchangeInstDelivCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.AddExchangeServicesCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.RemoveExchangeServicesCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.AddExchangeSpecialCaseCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.RemoveExchangeSpecialCaseCommand.IsEnabled = SEcanChangeOffer;
                exchangeProp.SpecialCaseCheckChangedCommand.IsEnabled = SEcanChangeOffer;
            }
            // SEcanChangeOffer has no setter that could raise the notification, so it is raised by
            // hand and queued on the UI thread, where bindings read it.
            MApplication.Instance.PostponeExecuteInUI(() => OnPropertyChanged("SEcanChangeOffer"));
        }
        //--------------------MAIN P2C PAGE FIELDS------------------

        private ComboInfo _applianceColor;
        public ComboInfo ApplianceColor
        {
            get { return _applianceColor; }
            set { SetProperty(ref _applianceColor, value); }
        }

        private ComboInfo _electricVoltage;
        public ComboInfo ElectricVoltage
        {
            get { return _electricVoltage; }
            set { SetProperty(ref _electricVoltage, value); }
        }

        private ComboInfo _electricConnection;
        public ComboInfo ElectricConnection
        {
            get { return _electricConnection; }
            set { SetProperty(ref _electricConnection, value); }
        }

        private ComboInfo _electricNorm;
        public ComboInfo ElectricNorm
        {
            get { return _electricNorm; }
            set { SetProperty(ref _electricNorm, value); }
        }

        private ComboInfo _electricDoorStop;
        public ComboInfo ElectricDoorStop
        {
            get { return _electricDoorStop; }
            set { SetProperty(ref _electricDoorStop, value); }
        }

        private ComboInfo _imageCoockingPlate;
        public ComboInfo ImageCoockingPlate
        {
            get { return _imageCoockingPlate; }
            set { SetProperty(ref _imageCoockingPlate, value); }
        }

        private FacilityInformation _facilityData;
        public FacilityInformation FacilityData
        {
            get { return _facilityData; }
            set { SetProperty(ref _facilityData, value); }
        }


        //--------------------GENERAL INFORMATION PAGE--------------
        private string _offerGeneralRemark;
        public string OfferGeneralRemark
        {
            get { return _offerGeneralRemark; }
            set { SetProperty(ref _offerGeneralRemark, value); }
        }
        
        ContactPanel _ownerContactPanel;
        public ContactPanel OwnerContactPanel
        {
            get { return _ownerContactPanel; }
            set { SetProperty(ref _ownerContactPanel, value); }
        }

        ContactPanel _invoiceContactPanel;
        public ContactPanel InvoiceContactPanel
        {
            get { return _invoiceContactPanel; }
            set { SetProperty(ref _invoiceContactPanel, value); }
        }

        ContactPanel _customerContactPanel;
        public ContactPanel CustomerContactPanel
        {
            get { return _customerContactPanel; }
            set { SetProperty(ref _customerContactPanel, value); }
        }

        ContactPanel _caretakerContactPanel;
        public ContactPanel CaretakerContactPanel
        {
            get { return _caretakerContactPanel; }
            set { SetProperty(ref _caretakerContactPanel, value); }
        }
        ContactPanel _deviatedContactPanel;
        public ContactPanel DeviatedContactPanel
        {
            get { return _deviatedContactPanel; }
            set { SetProperty(ref _deviatedContactPanel, value); }
        }

        private string _offerOwnerShip;
        public string OfferOwnerShip
        {
            get { return _offerOwnerShip; }
            set { SetProperty(ref _offerOwnerShip, value); }
        }

        private bool _isShowOwner;
        public bool IsShowOwner
        {
            get { return _isShowOwner; }
            set { SetProperty(ref _isShowOwner, value); }
        }

        bool _isShowDeviatedAddress;
        public bool IsShowDeviatedAddress
        {
            get { return _isShowDeviatedAddress; }
            set { SetProperty(ref _isShowDeviatedAddress, value); }
        }

        //--------------------REPAIR POSITIONS------------------------

        private ComboInfo _travelTimeCost;
        public ComboInfo TravelTimeCost
        {
            get { return _travelTimeCost; }
            set { SetProperty(ref _travelTimeCost, value); }
        }

        private ComboInfo _travelTimeFactor;
        public ComboInfo TravelTimeFactor
        {
            get { return _travelTimeFactor; }
            set { SetProperty(ref _travelTimeFactor, value); }
        }

        /// <summary>
        /// Storing only; unlike WorkMinutesValue and the cost values, a change here does not
        /// trigger a totals recomputation.
        /// </summary>
        private decimal _travelTimeValue;
        public decimal TravelTimeValue
        {
            get { return _travelTimeValue; }
            set { SetProperty(ref _travelTimeValue, value); }
        }

        private ComboInfo _workTimeCost;
        public ComboInfo WorkTimeCost
        {
            get { return _workTimeCost; }
            set { SetProperty(ref _workTimeCost, value); }
        }

        /// <summary>
        /// Storing only, like TravelTimeValue; the repair totals are not recomputed from this
        /// setter.
        /// </summary>
        private decimal _workTimeValue;
        public decimal WorkTimeValue
        {
            get { return _workTimeValue; }
            set { SetProperty(ref _workTimeValue, value); }
        }

        private int _workMinutesValue;
        public int WorkMinutesValue
        {
            get { return _workMinutesValue; }
            set
            {
                // Recomputes and shows the repair totals after each change, like the additional,
                // extra and measurement cost setters.
                SetProperty(ref _workMinutesValue, value);
                PutRepairTotalsOnScreen(ComputeRepairTotals());
            }
        }

        private ComboInfo _additionalCost;
        public ComboInfo AdditionalCost
        {
            get { return _additionalCost; }
            set { SetProperty(ref _additionalCost, value); }
        }

        private decimal _additionalCostValue;
        public decimal AdditionalCostValue
        {
            get { return _additionalCostValue; }
            set
            {
                SetProperty(ref _additionalCostValue, value);
                PutRepairTotalsOnScreen(ComputeRepairTotals());
            }
        }

        private decimal _extraCostValue;
        public decimal ExtraCostValue
        {
            get { return _extraCostValue; }
            set
            {
                SetProperty(ref _extraCostValue, value);
                PutRepairTotalsOnScreen(ComputeRepairTotals());
            }
        }

        private string _extraCostDescription;
        public string ExtraCostDescription
        {
            get { return _extraCostDescription; }
            set { SetProperty(ref _extraCostDescription, value); }
        }

        private ComboInfo _measurementCost;
        public ComboInfo MeasurementCost
        {
            get { return _measurementCost; }
            set { SetProperty(ref _measurementCost, value); }
        }

        private decimal _measurementCostValue;
        public decimal MeasurementCostValue
        {
            get { return _measurementCostValue; }
            set
            {
                SetProperty(ref _measurementCostValue, value);
                PutRepairTotalsOnScreen(ComputeRepairTotals());
            }
        }

        private ComboInfo _moreAdditionalCost;
        public ComboInfo MoreAdditionalCost
        {
            get { return _moreAdditionalCost; }
            set { SetProperty(ref _moreAdditionalCost, value); }
        }

        private ObservableRangeCollection<MoreAdditionaoCostEntry> _moreAdditionalCostEntries;
        public ObservableRangeCollection<MoreAdditionaoCostEntry> MoreAdditionalCostEntries
        {
            get { return _moreAdditionalCostEntries; }
            set { SetProperty(ref _moreAdditionalCostEntries, value); }
        }

        public RelayCommand AddMoreAdditionalCostCommand { get; private set; }
        public RelayCommand RemoveMoreAdditionalCostCommand { get; private set; }

        private ObservableRangeCollection<RepairMaterialEntry> _repairMaterialEntries;
        public ObservableRangeCollection<RepairMaterialEntry> RepairMaterialEntries
        {
            get { return _repairMaterialEntries; }
            set { SetProperty(ref _repairMaterialEntries, value); }
        }
        public RelayCommand AddRepairMaterialCommand { get; private set; }
        public RelayCommand RemoveRepairMaterialCommand { get; private set; }


        //--------EXCHANGE OPERATION--------

        private int _displayExchangeProposal;
        /// <summary>
        /// One-based number of the exchange proposal on screen. CurrentDisplayExchangeProposal
        /// subtracts one, so 2 selects index 1, while 0 makes the indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int DisplayExchangeProposal
        {
            get { return _displayExchangeProposal; }
            set { SetProperty(ref _displayExchangeProposal, value); }
        }

        public ExchangeSingleProposal CurrentDisplayExchangeProposal
        {
            get { return ExchangePropData[DisplayExchangeProposal - 1]; }
        }

        private ObservableRangeCollection<ExchangeSingleProposal> _exchangePropData;
        public ObservableRangeCollection<ExchangeSingleProposal> ExchangePropData
        {
            get { return _exchangePropData; }
            set { SetProperty(ref _exchangePropData, value); }
        }

        // -------------------- end of Mobile Data -------------------------
        public MMenuCommand CheckConsistency = new MMenuCommand(MApplication.GuiTranslate("Check", "Check"));
        public MMenuCommand SaveCommand = new MMenuCommand(MApplication.GuiTranslate("Save", "Save"));
        public MMenuCommand AcceptRepairCommand = new MMenuCommand(MApplication.GuiTranslate("AcceptRepair", "Accept Repair"));
        /// <summary>
        /// Starts with NUM_EXCHANGE_PROP null entries, which the constructor loop fills.
        /// </summary>
        public MMenuCommand[] AcceptExchangeCommands = new MMenuCommand[NUM_EXCHANGE_PROP];

        public MMenuCommand RejectOfferCommand = new MMenuCommand(MApplication.GuiTranslate("RejectOffer", "Reject Offer"));
        public MMenuCommand PDFOfferCommand = new MMenuCommand(MApplication.GuiTranslate("PDFOffer", "PDF Offer"));
        public MMenuCommand RetrieveCommand = new MMenuCommand(MApplication.GuiTranslate("Read", "Read"));

        /// <summary>
        /// True while the constructor runs and cleared as its last step, after the prefetch, the
        /// acceptance-button logic and command enabling have been started.
        /// </summary>
        private bool _initPhase = true;

        /// <summary>
        /// The order of steps matters. The task is stored first because the init steps and the new
        /// offer read WcTaskSE. The handlers are attached before prefetchLocalDataIfValid fires
        /// RetrieveCommand, so that event already has its background and post handlers. The offer
        /// is created before SEcanChangeOffer is read by UpdateCommandsEnabled.
        /// </summary>
        public EvveTraP2COfferViewModel(EvveTra.Communication.Datatypes.Task.MWCTaskSe task)
        {
            _wcTaskSE = task;

            initMainP2CPage();
            initGeneralInformationPage();
            initContactInformationPage();
            initRepairProposalPage();
            initExchangeProposal();

            CheckConsistency.OnEvent.OnEventPre = OnCheckPre;

            SaveCommand.OnEvent.OnEventPre = OnSavePre;
            SaveCommand.OnEvent.OnEventBackground = OnSaveBack;
            SaveCommand.OnEvent.OnEventPost = OnSavePost;

            AcceptRepairCommand.OnEvent.OnEventPre = OnAcceptRepairPre;

            // Each accept-exchange command gets the label number i + 1 and passes index i as its
            // second argument. All of them share OnAcceptExchancePre.
            for (int i = 0; i < NUM_EXCHANGE_PROP; i++)
            {
                AcceptExchangeCommands[i] = new MMenuCommand(MApplication.GuiTranslate("AcceptExchange", "Accept Exchange {0}", i + 1), i);
                AcceptExchangeCommands[i].OnEvent.OnEventPre = OnAcceptExchancePre;
            }

            RejectOfferCommand.OnEvent.OnEventBackground = OnRejectOfferBack;
            RejectOfferCommand.OnEvent.OnEventPost = OnRejectOfferPost;

            PDFOfferCommand.OnEvent.OnEventBackground = OnPDFOfferBack;
            PDFOfferCommand.OnEvent.OnEventPost = OnPDFOfferPost;

            RetrieveCommand.OnEvent.OnEventBackground = OnReadBack;
            RetrieveCommand.OnEvent.OnEventPost = OnReadPost;

            // A fresh offer object linked to the task by id. Its contents come from the retrieve
            // run that follows.
            offer = new WcSeOfferP2C();
            offer.TaskId = WcTaskSE.Id;

            prefetchLocalDataIfValid();
            LogicForAcceptanceButton(); // which buttons have to be displayed MOT only
            UpdateCommandsEnabled();

            _initPhase = false;
        }

        /// <summary>
        /// Runs RetrieveCommand's event through the platform with a null argument, so the same
        /// background and post handlers as the Read menu entry load the offer.
        /// </summary>
        void prefetchLocalDataIfValid()
        {
            MApplication.Instance.Platform.ExecuteEvent(RetrieveCommand.OnEvent, null);
        }
    }
}

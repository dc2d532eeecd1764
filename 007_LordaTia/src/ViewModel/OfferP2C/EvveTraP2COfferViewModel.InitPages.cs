/*
 * Sets up the starting state of the P2C offer view model's pages and handles the special-case list
 * of an exchange proposal. initExchangeProposal builds three editable proposals in
 * ExchangePropData, each with its own combos, entry collections and add/remove commands.
 * initMainP2CPage builds three matching summary objects in ExchangeProp with zeroed totals.
 * initRepairProposalPage fills cost combos from the SAR lists; changing the travel or work time
 * combo recomputes and shows the repair totals at once. The special-case handlers find the
 * proposal being edited through the one-based DisplayExchangeProposal, so ExchangePropData must be
 * filled before they run, and each handler ends by calling UpdateExchangeProp.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.ViewModel.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Transactions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using EvveTra;
using LordaTia.ViewModel.OfferP2C;
using LordaTia.ViewModel.OfferP2C.Utility;
using LordaTia.ViewModel.Report;
using static MOT.Communication.Datatypes.Task.MTaskTimeInfo;
using static MOT.MLApplication;

namespace LordaTia.ViewModel.OfferP2C
{
    public partial class EvveTraP2COfferViewModel : XViewModel
    {
        /// <summary>
        /// Replaces ExchangePropData with three fresh proposals, so any earlier entries are lost.
        /// Each proposal gets its own collections and combo instances and never shares them with
        /// the others. The commands, though, point at the same handlers, which act on whichever
        /// proposal DisplayExchangeProposal selects.
        /// </summary>
        private void initExchangeProposal()
        {
            ExchangePropData = new ObservableRangeCollection<ExchangeSingleProposal>();
            for (int i = 0; i < 3; i++)
            {
                ExchangeSingleProposal p = new ExchangeSingleProposal();

                // ProposalNr is zero-based here (0, 1, 2), while the summary objects in
                // initMainP2CPage number proposals 1 to 3.
                p.ProposalNr = i;

                p.SpecialSituationCheck = false;
                p.SpecialSituationCombo = new ComboInfo();
                p.SpecialSituationCombo.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_TWOMENCASES);
                // First() throws InvalidOperationException if the list of values comes back empty,
                // so this code needs at least one entry in each list it reads this way.
                p.SpecialSituationCombo.InitSelectedEntry(p.SpecialSituationCombo.ListLOV.First().Code);
                p.ExchangeSpecialCaseEntries = new ObservableRangeCollection<ExchangeSpecialCaseEntry>();
                p.AddExchangeSpecialCaseCommand = new RelayCommand(OnAddExchangeSpecialCase);
                p.RemoveExchangeSpecialCaseCommand = new RelayCommand(OnRemoveExchangeSpecialCase);
                p.SpecialCaseCheckChangedCommand = new RelayCommand(OnSpecialCaseCheckChanged);

                p.ExchangeApplianceseEntries = new ObservableRangeCollection<ExchangeApplianceEntry>();
                p.AddExchangeAppliancesCommand = new RelayCommand(OnAddExchangeAppliances);
                p.RemoveExchangeAppliancesCommand = new RelayCommand(OnRemoveExchangeAppliances);

                p.ServicesCombo = new ComboInfo();
                p.ServicesCombo.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_SERVICES);
                p.ServicesCombo.InitSelectedEntry(p.ServicesCombo.ListLOV.First().Code);
                p.ExchangeServicesEntries = new ObservableRangeCollection<ExchangeServicesEntry>();
                p.AddExchangeServicesCommand = new RelayCommand(OnAddExchangeServices);
                p.RemoveExchangeServicesCommand = new RelayCommand(OnRemoveExchangeServices);

                p.ExchangeAdditionalCostEntries = new ObservableRangeCollection<ExchangeAdditionalCostEntry>();
                p.AddExchangeAdditionalCostCommand = new RelayCommand(OnAddExchangeAdditionalCost);
                p.RemoveExchangeAdditionalCostCommand = new RelayCommand(OnRemoveExchangeAdditionalCost);


                p.InstDelivCombo = new ComboInfo();
                // This is the only lookup in the proposal setup that passes a LovParameters
                // argument; its values are passed through as they stand.
                p.InstDelivCombo.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_INSTALL_DELIVERY, new LovParameters(false, null, null));
                p.InstDelivCombo.InitSelectedEntry(p.InstDelivCombo.ListLOV.First().Code);
                p.ExchangeInstDelivEntries = new ObservableRangeCollection<ExchangeInstAndDelivEntry>();
                p.AddExchangeInstDelivCommand = new RelayCommand(OnAddExchangeInstDeliv);
                p.RemoveExchangeInstDelivCommand = new RelayCommand(OnRemoveExchangeInstDeliv);

                // Remark Exchange Proposal 1.2, 1.3
                p.Remark = "";

                /* Set "Buyer takes away & transports"-LOV on by default */
                if (p.InstDelivCombo.ListLOV.Count(x => x.Code == "0") == 1)
                {
                    var e = p.InstDelivCombo.ListLOV.First(x => x.Code == "0");
                    ExchangeInstAndDelivEntry m = new ExchangeInstAndDelivEntry
                    {
                        Checked = false,
                        CodeInLOV = e.Code,
                        Description = e.CodeText,
                        Price = decimal.Parse(e.Additionalinfo.Split(',')[1], CultureInfo.InvariantCulture),
                        Quantity = 1,
                        Action = int.Parse(e.Additionalinfo.Split(',')[0], CultureInfo.InvariantCulture)
                    };
                    p.ExchangeInstDelivEntries.Add(m);

                }






                // The proposal is added only once it is fully set up, so anything bound to
                // ExchangePropData sees complete items.
                ExchangePropData.Add(p);

            }



        }

        /// <summary>
        /// Each cost combo starts on a chosen entry, and its cached decimal value is parsed from
        /// that entry's additional info. Only the travel time, factor and work time combos trigger
        /// a recompute of the repair totals when they change.
        /// </summary>
        private void initRepairProposalPage()
        {
            TravelTimeCost = new ComboInfo();
            TravelTimeCost.ListLOV = MLInstance.LOVManager.GetLov(MT_SAR, GT_TRAVELTIME);
            TravelTimeCost.InitSelectedEntry(TravelTimeCost.ListLOV.First().Code);
            // The handler is attached after InitSelectedEntry, so the first selection is not
            // handled here; the value is set directly below instead.
            TravelTimeCost.UpdateSelectedEntryEvent += (ComboInfo) =>
            {
                TravelTimeValue = decimal.Parse(TravelTimeCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
                PutRepairTotalsOnScreen(ComputeRepairTotals());
            };

            TravelTimeFactor = new ComboInfo();
            TravelTimeFactor.ListLOV = MLInstance.LOVManager.GetLov(MT_SAR, GT_MULTIPLIER);
            TravelTimeFactor.InitSelectedEntry(TravelTimeFactor.ListLOV.First().Code);
            // This combo keeps no cached value of its own; a change only recomputes the totals and
            // puts them on screen.
            TravelTimeFactor.UpdateSelectedEntryEvent += (ComboInfo) =>
            {

                PutRepairTotalsOnScreen(ComputeRepairTotals());
            };


            // Sets the starting value, because the update handler above was attached too late for
            // the initial selection.
            TravelTimeValue = decimal.Parse(TravelTimeCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);

            WorkTimeCost = new ComboInfo();
            WorkTimeCost.ListLOV = MLInstance.LOVManager.GetLov(MT_SAR, GT_WORKTIME);
            WorkTimeCost.InitSelectedEntry(WorkTimeCost.ListLOV.First().Code);
            WorkTimeCost.UpdateSelectedEntryEvent += (ComboInfo) =>
            {
                WorkTimeValue = decimal.Parse(WorkTimeCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
                PutRepairTotalsOnScreen(ComputeRepairTotals());
            };

            WorkTimeValue = decimal.Parse(WorkTimeCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);



            // Work minutes come from the task's recorded time, rounded up by the Ceil
            // rule, and are the default amount of work time offered.
            WorkMinutesValue = WcTaskSE.TimeInfo.CurrentWorkTimeMin(MTaskTimeInfo.TimeRoundingType.Ceil, false);

            AdditionalCost = new ComboInfo();
            AdditionalCost.ListLOV = MLInstance.LOVManager.GetLov(MT_SAR, GT_ADDITIONALCOST);
            // Find returns null when there is no "A" entry, so the ?. and ?? below fall back to
            // the first entry.
            var A = AdditionalCost.ListLOV.Find(x => x.Code == "A");
            // default always "Zusatzpauschale für Erschwernis";
            AdditionalCost.InitSelectedEntry(A?.Code ?? AdditionalCost.ListLOV.First().Code);
            AdditionalCost.UpdateSelectedEntryEvent += (ComboInfo) =>
            {
                // Unlike the travel and work time handlers, this one only updates the cached value
                // and does not recompute the totals.
                AdditionalCostValue = decimal.Parse(AdditionalCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            };
            AdditionalCostValue = decimal.Parse(AdditionalCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            ExtraCostValue = decimal.Zero;
            ExtraCostDescription = "";

            MeasurementCost = new ComboInfo();
            MeasurementCost.ListLOV = MLInstance.LOVManager.GetLov(MT_SAR, GT_MEASUREMENTCOST);
            var M = MeasurementCost.ListLOV.Find(x => x.Code == DefaultMeasurementLovEntryCode);
            // If DefaultMeasurementLovEntryCode is not in the list, the entry with code "-" is
            // used. When that entry is missing too, Find returns null and reading .Code throws
            // NullReferenceException.
            MeasurementCost.InitSelectedEntry(M?.Code ?? MeasurementCost.ListLOV.Find(x => x.Code == "-").Code);
            MeasurementCost.UpdateSelectedEntryEvent += (ComboInfo) =>
            {
                MeasurementCostValue = decimal.Parse(MeasurementCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);
            };
            MeasurementCostValue = decimal.Parse(MeasurementCost.GetSelectedEntryAdditionalInfo(), CultureInfo.InvariantCulture);

            // This combo has no change handler and no cached value; it only holds a selection.
            MoreAdditionalCost = new ComboInfo();
            MoreAdditionalCost.ListLOV = MLInstance.LOVManager.GetLov(MT_SAR, GT_MOREADDITIONALCOST);
            MoreAdditionalCost.InitSelectedEntry(MoreAdditionalCost.ListLOV.First().Code);

            MoreAdditionalCostEntries = new ObservableRangeCollection<MoreAdditionaoCostEntry>();
            AddMoreAdditionalCostCommand = new RelayCommand(OnAddMoreAdditionalCost);
            RemoveMoreAdditionalCostCommand = new RelayCommand(OnRemoveMoreAdditionalCost);

            RepairMaterialEntries = new ObservableRangeCollection<RepairMaterialEntry>();
            AddRepairMaterialCommand = new RelayCommand(OnAddRepairMaterial);
            RemoveRepairMaterialCommand = new RelayCommand(OnRemoveRepairMaterial);
        }




        private void initContactInformationPage()
        {
            // The string "20" is assigned as it stands; its meaning is not shown here.
            OfferOwnerShip = "20";
            IsShowOwner = true;

            //OwnerContactPanel
            MTaskContact tc = WcTaskSE.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.Owner);
            OwnerContactPanel = tc == null ? new ContactPanel(new MTaskContact()) : new ContactPanel(tc);
            //InvoiceContactPanel
            tc = WcTaskSE.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.Invoice);
            InvoiceContactPanel = tc == null ? new ContactPanel(new MTaskContact()) : new ContactPanel(tc);
            //CustomerContactPanel
            tc = WcTaskSE.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.Customer);
            CustomerContactPanel = tc == null ? new ContactPanel(new MTaskContact()) : new ContactPanel(tc);
            //CaretakerContactPanel
            tc = WcTaskSE.Contacts.SingleOrDefault(c => c.ContactType == (int)MOT.ViewModel.TaskContactType.CareTaker);
            CaretakerContactPanel = tc == null ? new ContactPanel(new MTaskContact()) : new ContactPanel(tc);

            //DeviatedContactPanel
            DeviatedContactPanel = new ContactPanel(new MTaskContact());
        }



        private void initGeneralInformationPage()
        {

            // These combos get null instead of a first code, unlike the proposal and repair
            // combos. Their lists may therefore be empty without First() throwing here.
            ApplianceColor = new ComboInfo();
            ApplianceColor.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_APPLIANCECOLOR);
            ApplianceColor.InitSelectedEntry(null);

            ElectricVoltage = new ComboInfo();
            ElectricVoltage.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_ELECTRIC_VOLTAGE);
            ElectricVoltage.InitSelectedEntry(null);

            ElectricConnection = new ComboInfo();
            ElectricConnection.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_ELECTRIC_CONNECTION);
            ElectricConnection.InitSelectedEntry(null);

            ElectricNorm = new ComboInfo();
            ElectricNorm.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_ELECTRIC_NORM);
            ElectricNorm.InitSelectedEntry(null);

            ElectricDoorStop = new ComboInfo();
            ElectricDoorStop.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_ELECTRIC_DOORSTOP);
            ElectricDoorStop.InitSelectedEntry(null);

            ImageCoockingPlate = new ComboInfo();
            ImageCoockingPlate.ListLOV = MLInstance.LOVManager.GetLov(MT_OFFER_P2C, GT_IMAGEPLATES);
            ImageCoockingPlate.InitSelectedEntry(null);

            FacilityData = new FacilityInformation();
            // The ordering party is copied from the task into the facility data.
            FacilityData.OrderingParty = WcTaskSE.OrderingParty;
        }

        private void initMainP2CPage()
        {


            ShowGeneralInfoCommand = new RelayCommand(OnShowGeneralInfo);
            ShowContactInfoCommand = new RelayCommand(OnShowContactInfo);
            ShowRepairProposalCommand = new RelayCommand(OnShowRepairProposal);

            P2CReportLanguage = OFFER_LANGUAGE_DE;

            // The repair proposal starts disabled, and its totals start at zero until they are
            // computed.
            EnableRepairProposal = false;

            RepairProp = new RepairProposalInformation();
            RepairProp.TotGross = decimal.Zero;
            RepairProp.TotGrossRounded = decimal.Zero;
            RepairProp.TotNet = decimal.Zero;
            RepairProp.Vatvalue = decimal.Zero;

            ExchangeProp = new ObservableRangeCollection<ExchangeProposalInformation>();

            // Each command's lambda captures a literal proposal number, so OnShowExchangeProposal
            // gets 1, 2 or 3 together with the command parameter. These numbers are one-based, as
            // DisplayExchangeProposal is.
            ExchangeProp.Add(new ExchangeProposalInformation()
            {
                ProposalNr = 1,
                TotGross = decimal.Zero,
                TotGrossRounded = decimal.Zero,
                TotNet = decimal.Zero,
                Vatvalue = decimal.Zero,
                TotalAppliancesWithoutInstallation=decimal.Zero,
                TotFinalPriceDescription = "",
                TotGrossFinalPrice = decimal.Zero,
                ShowExchangeProposalCommand = new RelayCommand((userData) => OnShowExchangeProposal(1, userData)),
                EnableExchangeProposal = false,
            });

            ExchangeProp.Add(new ExchangeProposalInformation()
            {
                ProposalNr = 2,
                TotGross = decimal.Zero,
                TotGrossRounded = decimal.Zero,
                TotNet = decimal.Zero,
                Vatvalue = decimal.Zero,
                TotalAppliancesWithoutInstallation = decimal.Zero,
                TotFinalPriceDescription = "",
                TotGrossFinalPrice = decimal.Zero,
                ShowExchangeProposalCommand = new RelayCommand((userData) => OnShowExchangeProposal(2, userData)),
                EnableExchangeProposal = false,
            });
            ExchangeProp.Add(new ExchangeProposalInformation()
            {
                ProposalNr = 3,
                TotGross = decimal.Zero,
                TotGrossRounded = decimal.Zero,
                TotNet = decimal.Zero,
                Vatvalue = decimal.Zero,
                TotalAppliancesWithoutInstallation = decimal.Zero,
                TotFinalPriceDescription = "",
                TotGrossFinalPrice = decimal.Zero,
                ShowExchangeProposalCommand = new RelayCommand((userData) => OnShowExchangeProposal(3, userData)),
                EnableExchangeProposal = false,
            });


        }



        /// <summary>
        /// Adds the special case selected in the combo to the displayed proposal, unless an entry
        /// with that code is already there. In that case nothing is added, but the totals are still
        /// updated.
        /// </summary>
        private void OnAddExchangeSpecialCase(object userData)
        {
            // DisplayExchangeProposal is one-based, so 1 to 3 map to indexes 0 to 2; any other
            // value throws ArgumentOutOfRangeException.
            var exchangeProp = ExchangePropData[DisplayExchangeProposal - 1];

            if (exchangeProp.ExchangeSpecialCaseEntries.Count(x => x.CodeInLOV == exchangeProp.SpecialSituationCombo.GetSelectedEntryCode()) == 0)
            {
                // The warning shows only when the list is still empty, so it appears once for the
                // first special case and not for later ones.
                if (!exchangeProp.ExchangeSpecialCaseEntries.Any())
                    MLInstance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("P2C_TWOMENCASES_ALERT", "2 men delivery needed!"), MessageType.Warn);
                ExchangeSpecialCaseEntry e = new ExchangeSpecialCaseEntry
                {
                    Checked = false,
                    CodeInLOV = exchangeProp.SpecialSituationCombo.GetSelectedEntryCode(),
                    Description = exchangeProp.SpecialSituationCombo.GetSelectedEntryText()
                };
                exchangeProp.ExchangeSpecialCaseEntries.Add(e);
            }
            UpdateExchangeProp();
        }

        /// <summary>
        /// Removes every checked entry. If none are checked, it falls back to removing the entries
        /// whose code matches the combo's selection. For example, with A checked and B and C
        /// unchecked, B and C remain; with none checked and the combo on B, A and C remain.
        /// </summary>
        private void OnRemoveExchangeSpecialCase(object userData)
        {
            var exchangeProp = ExchangePropData[DisplayExchangeProposal - 1];


            if (exchangeProp.ExchangeSpecialCaseEntries.Count(elem => elem.Checked) == 0)
            {
                foreach (var elem in exchangeProp.ExchangeSpecialCaseEntries)
                {
                    if (elem.CodeInLOV == exchangeProp.SpecialSituationCombo.GetSelectedEntryCode())
                    {
                        // Entries are marked as checked instead of removed while the foreach runs,
                        // because changing the collection during enumeration would throw.
                        elem.Checked = true;
                    }
                }
            }

            ObservableRangeCollection<ExchangeSpecialCaseEntry> oldCol;
            // The unchecked entries are copied into a new collection before Clear, because the
            // lazy Where reads the same collection that is emptied next. Clear and AddRange then
            // refill the same instance, so bindings stay attached to it.
            oldCol = new ObservableRangeCollection<ExchangeSpecialCaseEntry>(exchangeProp.ExchangeSpecialCaseEntries.Where(elem => !elem.Checked));
            exchangeProp.ExchangeSpecialCaseEntries.Clear();
            exchangeProp.ExchangeSpecialCaseEntries.AddRange(oldCol);
            UpdateExchangeProp();
        }

        /// <summary>
        /// Ticking the special-situation check empties the proposal's special-case list. Unticking
        /// it leaves the list as it is, and both paths update the exchange totals.
        /// </summary>
        private void OnSpecialCaseCheckChanged(object userdata)
        {
            var exchangeProp = ExchangePropData[DisplayExchangeProposal - 1];
            if (exchangeProp.SpecialSituationCheck)
            {
                exchangeProp.ExchangeSpecialCaseEntries.Clear();
            }
            UpdateExchangeProp();
        }


    }
}

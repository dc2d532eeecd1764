/*
 * Part of the P2C offer view model that loads a stored offer onto the screen, computes repair
 * totals and runs the save, reject, PDF and accept actions against the EvveTra service. Event
 * handlers come in Pre, Back and Post pairs: a Back handler does the server or storage work and
 * returns an EventResult whose ResultValue the matching Post handler reads to update the screen.
 * Every action that changes offer.Status ends by calling LogicForAcceptanceButton and
 * UpdateCommandsEnabled, which decide which commands are visible from that status. During a read,
 * _initPhase is set so that ComputeRepairTotals returns null while fields are still being filled.
 * Acceptance is signature-driven: the Pre handler opens a signature screen, and ConfirmSignature
 * runs later from the signature callback.
 */
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;
using EvviRel.AppBase;
using MOT;
using MOT.ViewModel.Forms.Components;
using MOT.ViewModel.Report;
using MOT.Communication.Datatypes.Task;

using EvveTra;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task.OfferP2C;
using EvveTra.Communication.Datatypes.OfferP2C;

using LordaTia.Storage;
using LordaTia.ViewModel.OfferP2C.Utility;

using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;


namespace LordaTia.ViewModel.OfferP2C
{
	public partial class EvveTraP2COfferViewModel : XViewModel
    {
        /// <summary>
        /// Copies the four contact panels (billing, customer, owner, caretaker) from the offer's
        /// entry sections BILL_ADDR, CUST_ADDR, OWNER_ADDR and CARE_ADDR, and sets the offer
        /// ownership and the deviated-address flag.
        /// </summary>
        private void ReadOffer_Contacts (WcSeOfferP2C offer)
        {
            this.OfferOwnerShip = PullEntryValue(offer.OfferData, MT_OFFER_P2C, "OFFER_OWNERSHIP");
            // INSERT_CHANGE decides editability per panel: a null or empty value makes the panel
            // read-only with choice "U", and any non-empty value makes it editable and is kept as
            // the choice.
            String insertUpdateChoice = PullEntryValue(offer.OfferData, "BILL_ADDR", "INSERT_CHANGE");
            InvoiceContactPanel.Editable = !String.IsNullOrEmpty(insertUpdateChoice);
            InvoiceContactPanel.InsertUpdateChoice = (InvoiceContactPanel.Editable)?insertUpdateChoice:"U";

            InvoiceContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(offer.OfferData, "BILL_ADDR", "FIRST_NAME");
            InvoiceContactPanel.Contact.ContactInformation.LastName = PullEntryValue(offer.OfferData, "BILL_ADDR", "LAST_NAME");
            InvoiceContactPanel.Contact.ContactInformation.Street = PullEntryValue(offer.OfferData, "BILL_ADDR", "STREET");
            InvoiceContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(offer.OfferData, "BILL_ADDR", "HOUSENR");
            InvoiceContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(offer.OfferData, "BILL_ADDR", "ZIP");
            InvoiceContactPanel.Contact.ContactInformation.City = PullEntryValue(offer.OfferData, "BILL_ADDR", "CITY");
            InvoiceContactPanel.Contact.ContactInformation.Phone = PullEntryValue(offer.OfferData, "BILL_ADDR", "PHONE");
            InvoiceContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(offer.OfferData, "BILL_ADDR", "PHONE2");
            InvoiceContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(offer.OfferData, "BILL_ADDR", "PHONE3");
            InvoiceContactPanel.Contact.ContactInformation.Email = PullEntryValue(offer.OfferData, "BILL_ADDR", "EMAIL");
            InvoiceContactPanel.Contact.Reference = PullEntryValue(offer.OfferData, "BILL_ADDR", "CONTACTNR");

            insertUpdateChoice = PullEntryValue(offer.OfferData, "CUST_ADDR", "INSERT_CHANGE");
            CustomerContactPanel.Editable = !String.IsNullOrEmpty(insertUpdateChoice);
            CustomerContactPanel.InsertUpdateChoice = (CustomerContactPanel.Editable)?insertUpdateChoice:"U";

            CustomerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(offer.OfferData, "CUST_ADDR", "FIRST_NAME");
            CustomerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(offer.OfferData, "CUST_ADDR", "LAST_NAME");
            CustomerContactPanel.Contact.ContactInformation.Street = PullEntryValue(offer.OfferData, "CUST_ADDR", "STREET");
            CustomerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(offer.OfferData, "CUST_ADDR", "HOUSENR");
            CustomerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(offer.OfferData, "CUST_ADDR", "ZIP");
            CustomerContactPanel.Contact.ContactInformation.City = PullEntryValue(offer.OfferData, "CUST_ADDR", "CITY");
            CustomerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(offer.OfferData, "CUST_ADDR", "PHONE");
            CustomerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(offer.OfferData, "CUST_ADDR", "PHONE2");
            CustomerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(offer.OfferData, "CUST_ADDR", "PHONE3");
            CustomerContactPanel.Contact.ContactInformation.Email = PullEntryValue(offer.OfferData, "CUST_ADDR", "EMAIL");
            CustomerContactPanel.Contact.Reference= PullEntryValue(offer.OfferData, "CUST_ADDR", "CONTACTNR");


            insertUpdateChoice = PullEntryValue(offer.OfferData, "OWNER_ADDR", "INSERT_CHANGE");
            OwnerContactPanel.Editable = !String.IsNullOrEmpty(insertUpdateChoice);
            OwnerContactPanel.InsertUpdateChoice = (OwnerContactPanel.Editable)?insertUpdateChoice:"U";

            OwnerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(offer.OfferData, "OWNER_ADDR", "FIRST_NAME");
            OwnerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(offer.OfferData, "OWNER_ADDR", "LAST_NAME");
            OwnerContactPanel.Contact.ContactInformation.Street = PullEntryValue(offer.OfferData, "OWNER_ADDR", "STREET");
            OwnerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(offer.OfferData, "OWNER_ADDR", "HOUSENR");
            OwnerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(offer.OfferData, "OWNER_ADDR", "ZIP");
            OwnerContactPanel.Contact.ContactInformation.City = PullEntryValue(offer.OfferData, "OWNER_ADDR", "CITY");
            OwnerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(offer.OfferData, "OWNER_ADDR", "PHONE");
            OwnerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(offer.OfferData, "OWNER_ADDR", "PHONE2");
            OwnerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(offer.OfferData, "OWNER_ADDR", "PHONE3");
            OwnerContactPanel.Contact.ContactInformation.Email = PullEntryValue(offer.OfferData, "OWNER_ADDR", "EMAIL");
            OwnerContactPanel.Contact.Reference = PullEntryValue(offer.OfferData, "OWNER_ADDR", "CONTACTNR");


            insertUpdateChoice = PullEntryValue(offer.OfferData, "CARE_ADDR", "INSERT_CHANGE");
            CaretakerContactPanel.Editable = !String.IsNullOrEmpty(insertUpdateChoice);
            CaretakerContactPanel.InsertUpdateChoice = (CaretakerContactPanel.Editable)?insertUpdateChoice:"U";

            CaretakerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(offer.OfferData, "CARE_ADDR", "FIRST_NAME");
            CaretakerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(offer.OfferData, "CARE_ADDR", "LAST_NAME");
            CaretakerContactPanel.Contact.ContactInformation.Street = PullEntryValue(offer.OfferData, "CARE_ADDR", "STREET");
            CaretakerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(offer.OfferData, "CARE_ADDR", "HOUSENR");
            CaretakerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(offer.OfferData, "CARE_ADDR", "ZIP");
            CaretakerContactPanel.Contact.ContactInformation.City = PullEntryValue(offer.OfferData, "CARE_ADDR", "CITY");
            CaretakerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(offer.OfferData, "CARE_ADDR", "PHONE");
            CaretakerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(offer.OfferData, "CARE_ADDR", "PHONE2");
            CaretakerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(offer.OfferData, "CARE_ADDR", "PHONE3");
            CaretakerContactPanel.Contact.ContactInformation.Email = PullEntryValue(offer.OfferData, "CARE_ADDR", "EMAIL");
            CaretakerContactPanel.Contact.Reference = PullEntryValue(offer.OfferData, "CARE_ADDR", "CONTACTNR");
            // ToUpper makes the match case-insensitive, so "true", "True" and "TRUE" all turn the
            // flag on; any other value, including empty, turns it off.
            this.IsShowDeviatedAddress =  PullEntryValue(offer.OfferData, MT_OFFER_P2C,"DEVIATEDBILLING_CHECK").ToUpper() == "TRUE";
            if(this.IsShowDeviatedAddress){
                 insertUpdateChoice = PullEntryValue(offer.OfferData, "CARE_ADDR", "INSERT_CHANGE");
            CaretakerContactPanel.Editable = !String.IsNullOrEmpty(insertUpdateChoice);
            CaretakerContactPanel.InsertUpdateChoice = (CaretakerContactPanel.Editable)?insertUpdateChoice:"U";

            CaretakerContactPanel.Contact.ContactInformation.FirstName = PullEntryValue(offer.OfferData, "CARE_ADDR", "FIRST_NAME");
            CaretakerContactPanel.Contact.ContactInformation.LastName = PullEntryValue(offer.OfferData, "CARE_ADDR", "LAST_NAME");
            CaretakerContactPanel.Contact.ContactInformation.Street = PullEntryValue(offer.OfferData, "CARE_ADDR", "STREET");
            CaretakerContactPanel.Contact.ContactInformation.HouseNr = PullEntryValue(offer.OfferData, "CARE_ADDR", "HOUSENR");
            CaretakerContactPanel.Contact.ContactInformation.Zipcode = PullEntryValue(offer.OfferData, "CARE_ADDR", "ZIP");
            CaretakerContactPanel.Contact.ContactInformation.City = PullEntryValue(offer.OfferData, "CARE_ADDR", "CITY");
            CaretakerContactPanel.Contact.ContactInformation.Phone = PullEntryValue(offer.OfferData, "CARE_ADDR", "PHONE");
            CaretakerContactPanel.Contact.ContactInformation.Phone2 = PullEntryValue(offer.OfferData, "CARE_ADDR", "PHONE2");
            CaretakerContactPanel.Contact.ContactInformation.Phone3 = PullEntryValue(offer.OfferData, "CARE_ADDR", "PHONE3");
            CaretakerContactPanel.Contact.ContactInformation.Email = PullEntryValue(offer.OfferData, "CARE_ADDR", "EMAIL");
            CaretakerContactPanel.Contact.Reference = PullEntryValue(offer.OfferData, "CARE_ADDR", "CONTACTNR");



            }

        }

        /// <summary>
        /// Fills the main page from the MT_OFFER_P2C section: report language, the six selection
        /// lists, the facility-manager data and the general remark.
        /// </summary>
        private void ReadOffer_MainPage (WcSeOfferP2C offer)
        {
            this.P2CReportLanguage = PullEntryValue(offer.OfferData, MT_OFFER_P2C, "REPORT_LANGUAGE");
            // InitSelectedEntry receives the stored value of each selection list, keyed by the
            // matching GT_ constant.
            this.ElectricVoltage.InitSelectedEntry(PullEntryValue(offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_VOLTAGE));

            this.ElectricConnection.InitSelectedEntry(PullEntryValue(offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_CONNECTION));
            this.ElectricNorm.InitSelectedEntry(PullEntryValue(offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_NORM));
            this.ElectricDoorStop.InitSelectedEntry(PullEntryValue(offer.OfferData, MT_OFFER_P2C, GT_ELECTRIC_DOORSTOP));

            this.ImageCoockingPlate.InitSelectedEntry(PullEntryValue(offer.OfferData, MT_OFFER_P2C, GT_IMAGEPLATES));

            this.ApplianceColor.InitSelectedEntry(PullEntryValue(offer.OfferData, MT_OFFER_P2C, GT_APPLIANCECOLOR));
                        
                        
            this.FacilityData.ManagerName = PullEntryValue(offer.OfferData, MT_OFFER_P2C, "FACILITYMAN_NAME");
            this.FacilityData.ManagerPhone = PullEntryValue(offer.OfferData, MT_OFFER_P2C, "FACILITYMAN_PHONE");
            this.FacilityData.ManagerAddress = PullEntryValue(offer.OfferData, MT_OFFER_P2C, "FACILITYMAN_ADDRESS");
            // This one flag is read from the REPAIR_CAT section, not MT_OFFER_P2C; only a
            // case-insensitive "TRUE" sets it.
            this.FacilityData.ApplOutOfOrder = PullEntryValue(offer.OfferData, "REPAIR_CAT", "APPLIANCE_OUTOFORDER").ToUpper() == "TRUE";
            this.FacilityData.OrderingParty = PullEntryValue(offer.OfferData, MT_OFFER_P2C, "ORDERINGPARTY");
            this.OfferGeneralRemark = PullEntryValue(offer.OfferData, MT_OFFER_P2C, "OFFER_REMARK");


        }


        /// <summary>
        /// Validates on demand: the success message appears only when CheckOffer passes. The
        /// handler returns null in both cases.
        /// </summary>
        private EventResult OnCheckPre (MEvent ev)
        {
            if(this.CheckOffer()){
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Information", "Information"),MApplication.Translate("P2C_Offer_Validated_successfully", "The Offer is valid"), MessageType.Info);
            }
            return null;
        }
       
      

        /// <summary>
        /// Returns null when CheckOffer fails and an OK result when it passes, so the save is gated
        /// by validation.
        /// </summary>
        private EventResult OnSavePre(MEvent ev)
        {
           if(!this.CheckOffer()){
               return null;
           }

           return EventResult.OK(null);
           
        }


        /// <summary>
        /// Sends the offer to the server as a creation request, then stores it locally as NEW and
        /// opens the returned document from a temporary file.
        /// </summary>
        private EventResult OnSaveBack (MEvent ev, EventResult param)
        {
            // SaveOffer runs before the request is built from offer.OfferData, and the task id is
            // copied into OfferData so that the sent data carries it.
            SaveOffer();
            this.offer.OfferData.TaskId = this.offer.TaskId;
            MP2COfferDocument OfferDocument;
            EventResult result;
            try{
                // The creation request always uses INSTALL_AND_DELIVERY_ACTION_REPLACE as its
                // acceptance command and has no exchange offer number.
                OfferDocument = MonoServiceEvveTra.EvveTraInstance.CreateOfferP2C(new MP2COfferCreationRequest(){
                                                                                    Offer = offer.OfferData,
                                                                                    AcceptanceCommand = INSTALL_AND_DELIVERY_ACTION_REPLACE,
                                                                                    ActivityText = "Offer create on MOT by SE",
                                                                                    ExchangeOfferNr = null,
                                                                                    Timestamp = DateTime.Now
                });
                // A "txt" document is treated as the missing-appliance-model case. The user is
                // told, and the document comes back as OK, but the offer is neither marked NEW nor
                // stored, and nothing is opened.
                if(OfferDocument.FileExtension == "txt"){
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("P2C_CHECKREPORT_ApplianceMissing", "The ApplianceModel is missing. Please enter it before you create a offer"), MessageType.Info);
                    result =EventResult.OK(OfferDocument);
                    return result;
                }

                // The status is set and stored only after the server call has returned a document,
                // so a failed call leaves the local offer unchanged.
                this.offer.Status = MWCP2CConstants.OFFER_STATUS_NEW;
                LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Store(this.offer);

                string tempname = MApplication.Instance.Platform.FileSystemService.buildtempFilename(-1L, -1, this.offer.Id, OfferDocument.Filename, "." + OfferDocument.FileExtension, 0);
                MApplication.Instance.Platform.FileSystemService.OpenFile(tempname, OfferDocument.Body, null);
                result =EventResult.OK(OfferDocument);
            } catch(Exception exc){
                EvviRel.AppBase.Log.Logger.error(exc);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("EvveTraP2COffer_ErrorSavingOffer", "An error is occurred trying to save the offer on the server. Probable issue creating PDF. Please check the 12NC"), MessageType.Info);
                result = EventResult.Canceled();
            }
            return result;
        }


        /// <summary>
        /// Re-evaluates command visibility after a save, because a successful save moves the status
        /// to NEW.
        /// </summary>
        private void OnSavePost (MEvent ev, EventResult param)
        {
            LogicForAcceptanceButton();
            this.UpdateCommandsEnabled();
        }




 		/// <summary>
 		/// Rejects the offer on the server first; the local status becomes REJECT_OFFER only if
 		/// that call does not throw.
 		/// </summary>
 		private EventResult OnRejectOfferBack (MEvent ev, EventResult param)
        {
            try
            {
                MonoServiceEvveTra.EvveTraInstance.RejectOfferP2C(new MP2CRejectOfferRequest(){
                                                                TaskId = this.offer.TaskId,
                                                                MotTimestamp = DateTime.Now,
                                                                ActivityText = "rejected by Customer directly to SE"});
                
                 this.offer.Status = MWCP2CConstants.OFFER_STATUS_REJECT_OFFER;
                 LordaTiaApplication.LordaTiaInstance.OfferP2CManager.UpdateStatus(this.offer);


                }
                catch (Exception e1)
                {
                    EvviRel.AppBase.Log.Logger.error(e1);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),MApplication.Translate("EvveTraP2COffer_ErrorRejectingOffer", "An error is occurred trying reject the offer on the server"), MessageType.Info);

                    
                    return EventResult.Canceled();
                }

                

			
			return EventResult.OK(null);			

		}
        /// <summary>
        /// After a rejection the offer is in a final state, so the commands are hidden again.
        /// SEcanChangeOffer is announced as changed so that bindings read it again.
        /// </summary>
        private void OnRejectOfferPost (MEvent ev, EventResult param)
        {

            
            LogicForAcceptanceButton();
            this.UpdateCommandsEnabled();
            this.OnPropertyChanged("SEcanChangeOffer");

        }



 		/// <summary>
 		/// Fetches the offer document for the task; the OK result carries it to OnPDFOfferPost.
 		/// </summary>
 		private EventResult OnPDFOfferBack (MEvent ev, EventResult param)
        {
            try
                {
                    return EventResult.OK(MonoServiceEvveTra.EvveTraInstance.RetrieveOfferP2CDocument(this.offer.TaskId));
                }
                catch (Exception e1)
                {
                    EvviRel.AppBase.Log.Logger.error(e1);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),MApplication.Translate("EvveTraP2COffer_ErrorRetrivingPDF", "An error occur retriving the PDF of this offer."), MessageType.Info);

                    
                    return EventResult.Canceled();
                }
		}


        /// <summary>
        /// Expects the MP2COfferDocument returned by OnPDFOfferBack in param.ResultValue; the as
        /// cast yields null for any other value.
        /// </summary>
        private void OnPDFOfferPost (MEvent ev, EventResult param)
        {
                

                MP2COfferDocument OfferDocument = param.ResultValue as MP2COfferDocument;
                // The document is written to a temporary file named from the offer id, file name
                // and extension, then opened.
                string tempname = MApplication.Instance.Platform.FileSystemService.buildtempFilename(-1L, -1, this.offer.Id, OfferDocument.Filename, "." + OfferDocument.FileExtension, 0);
                MApplication.Instance.Platform.FileSystemService.OpenFile(tempname, OfferDocument.Body, null);
        
        }




 		/// <summary>
 		/// Starts acceptance of one exchange proposal by opening a signature screen; the actual
 		/// acceptance happens in the signature callback.
 		/// </summary>
 		private EventResult OnAcceptExchancePre (MEvent ev)
        {
            
            // ev.Additional must hold a boxed int with the exchange proposal number; the unboxing
            // cast throws on null or any other type.
            int exchangeProNr = (int)ev.Additional;
            

            SignatureViewModel signatureModel = new SignatureViewModel(true, null){
                SignatorName = "",
                SignatorReadOnly = false,
                SubTitle = "",
                SignatorNameVisible = true
            };
            // Runs when the signature is confirmed. It stores signature and signer on the offer
            // data, accepts with the captured exchange number, then returns to the previous
            // screen.
            signatureModel.OnSignatureConfirmed += delegate(object self, SignatureConfirmEventArgs args)
            {
                this.offer.OfferData.Signature = args.Signature;
                this.offer.OfferData.Signer = args.Signer;
                this.ConfirmSignature(30, exchangeProNr);
                XApplication.Instance.BackToPreviousScreen();
                return;
            };

            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateSignatureView(signatureModel);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            // Canceled is returned because the work continues in the callback, not in this event's
            // chain.
            return EventResult.Canceled();
		}

 		/// <summary>
 		/// Same signature flow as the exchange accept, but it accepts the repair proposal with
 		/// INSTALL_AND_DELIVERY_ACTION_ADD and no exchange number.
 		/// </summary>
 		private EventResult OnAcceptRepairPre (MEvent ev)
        {
            
            SignatureViewModel signatureModel = new SignatureViewModel(true, null){
                SignatorName = "",
                SignatorReadOnly = false,
                SubTitle = "",
                SignatorNameVisible = true
            };
            signatureModel.OnSignatureConfirmed += delegate(object self, SignatureConfirmEventArgs args)
            {
                this.offer.OfferData.Signature = args.Signature;
                this.offer.OfferData.Signer = args.Signer;
                this.ConfirmSignature(INSTALL_AND_DELIVERY_ACTION_ADD , null);
                // Unlike the exchange path, this returns to the Stackmark marker rather than just
                // the previous screen.
                XApplication.Instance.BackToPreviousMarker(Stackmark, true, null, true);
                return;
            };

            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateSignatureView(signatureModel);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            return EventResult.Canceled();
		}

        /// <summary>
        /// Sends the signed acceptance to the server and, on success, stores the new status and
        /// refreshes the commands itself, since it runs from a signature callback and not from a
        /// Post handler.
        /// </summary>
        private void ConfirmSignature( int command, int? exchangeNr)
        {
            // The task id is copied before the SEcanChangeOffer check, so it is set even when the
            // method returns early without contacting the server.
            this.offer.OfferData.TaskId = this.offer.TaskId;
            if(!this.SEcanChangeOffer){
                return;
            }

            try
            {


                     MonoServiceEvveTra.EvveTraInstance.AcceptP2COffer(new MP2COfferCreationRequest(){
                        AcceptanceCommand = command, 
                        Offer = offer.OfferData, 
                        ExchangeOfferNr = exchangeNr, 
                        ActivityText = "accepted directy by SE on MOT", 
                        Signature = offer.OfferData.Signature,
                        Timestamp = DateTime.Now});
                    // A command equal to INSTALL_AND_DELIVERY_ACTION_ADD becomes the status
                    // itself; any other command gives OFFER_STATUS_EXCHANGE_ACCEPTED.
                    // IsOfferInFinalState treats both as final.
                    this.offer.Status = (command == INSTALL_AND_DELIVERY_ACTION_ADD)?INSTALL_AND_DELIVERY_ACTION_ADD:MWCP2CConstants.OFFER_STATUS_EXCHANGE_ACCEPTED;
                    LordaTiaApplication.LordaTiaInstance.OfferP2CManager.UpdateStatus(this.offer);
                    
                    LogicForAcceptanceButton();
                    this.UpdateCommandsEnabled();
                }
                catch (Exception e1)
                {
                    EvviRel.AppBase.Log.Logger.error(e1);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("EvveTraP2COffer_ErrorAcceptingOffer", "An error occur accepting the Offer on server side."), MessageType.Info);
                }

                

		}


        /// <summary>
        /// Sets command visibility from the offer status. Save shows while the offer is not final,
        /// and accept and reject show only for a non-final offer with status NEW.
        /// </summary>
        private void LogicForAcceptanceButton ()
        {
            this.SaveCommand.IsVisible = !this.IsOfferInFinalState(this.offer);
            // The repair accept also needs EnableRepairProposal, so with status NEW and repair
            // disabled only reject and the exchange accepts can show.
            this.AcceptRepairCommand.IsVisible = !this.IsOfferInFinalState(this.offer) && this.offer.Status == MWCP2CConstants.OFFER_STATUS_NEW && this.EnableRepairProposal;
            // There are always three exchange proposals, so AcceptExchangeCommands and
            // ExchangeProp must each have at least three entries.
            for(int i=0;i<3;i++){
                this.AcceptExchangeCommands[i].IsVisible =!this.IsOfferInFinalState(this.offer) && this.offer.Status == MWCP2CConstants.OFFER_STATUS_NEW && this.ExchangeProp[i].EnableExchangeProposal;
            }
            this.RejectOfferCommand.IsVisible = !this.IsOfferInFinalState(this.offer) && this.offer.Status == MWCP2CConstants.OFFER_STATUS_NEW;
            // PDF is visible for any non-negative status, and also whenever SEcanChangeOffer is
            // false, whatever the status.
            this.PDFOfferCommand.IsVisible = this.offer.Status >= 0 || !this.SEcanChangeOffer;

		}

        /// <summary>
        /// True when the task already reports a final P2C offer, or when the status is REPLACE,
        /// ADD, EXCHANGE_ACCEPTED or REJECT_OFFER. The task flag alone is enough, whatever this
        /// offer's status is.
        /// </summary>
        private bool IsOfferInFinalState (WcSeOfferP2C offerP2C)
        {
            return
                (this._wcTaskSE.ExistsOfferP2CInFinalState)
                ||
                (offerP2C.Status == INSTALL_AND_DELIVERY_ACTION_REPLACE)
                ||
                (offerP2C.Status == INSTALL_AND_DELIVERY_ACTION_ADD)
                ||
                (offerP2C.Status == MWCP2CConstants.OFFER_STATUS_EXCHANGE_ACCEPTED)
                ||
                (offerP2C.Status == MWCP2CConstants.OFFER_STATUS_REJECT_OFFER);

          
        }

        /// <summary>
        /// Loads the stored offer for the current task onto the screen and returns the computed
        /// totals for OnReadPost.
        /// </summary>
        private EventResult OnReadBack (MEvent ev, EventResult param)
        {


            
            // Stored offers belonging to other tasks are removed before this task's offer is read.
            LordaTiaApplication.LordaTiaInstance.OfferP2CManager.RemoveOfferForOtherTasks(this.WcTaskSE.Id);
            WcSeOfferP2C offerP2C = LordaTiaApplication.LordaTiaInstance.OfferP2CManager.Read(this.WcTaskSE.Id);
            // With no stored offer the read is canceled and the screen keeps its current values.
            if(offerP2C == null){
                return EventResult.Canceled();
            }
            
            // _initPhase stays true while the Read helpers fill fields, so any ComputeRepairTotals
            // call during loading returns null instead of working from a half-filled offer.
            this._initPhase = true;
            this.offer.TaskId = offerP2C.TaskId;
            this.offer.OfferData.TaskId = this.offer.TaskId;
            this.offer.Status = offerP2C.Status;
            this.ReadOffer_MainPage(offerP2C);
            this.ReadOffer_Contacts(offerP2C);
            this.ReadOffer_RepairProposal(offerP2C);
            for(int iE=0;iE <3; iE++){
                this.ReadOffer_ExchangeProposal(offerP2C, iE);
            }
            this._initPhase = false;
            
            // The list layout is fixed: index 0 holds the repair totals and indexes 1 to 3 hold
            // exchange proposals 0 to 2.
            List<object> answ = new List<object>();
            answ.Add(this.ComputeRepairTotals());
            for(int iE=0;iE <3; iE++){
                answ.Add(this.ComputeExchangeTotals(iE));
            }
            return EventResult.OK(answ);
		}

        /// <summary>
        /// Unpacks the list built by OnReadBack and shows the totals; when ResultValue is not a
        /// list, only the command visibility is refreshed.
        /// </summary>
        private void OnReadPost (MEvent ev, EventResult param)
        {
            List<object> totals =  param.ResultValue as List<object>;
            if (totals != null) {

                 // Each as cast gives null for a wrong type; PutRepairTotalsOnScreen ignores null.
                 this.PutRepairTotalsOnScreen(totals[0] as TotalsRepairComputation);
                for(int iE=0;iE <3; iE++){
                    this.PutExchangeTotalsOnScreen(totals[iE+1] as TotalsExchangeComputation, iE);
                    
                }
            }
 
            this.LogicForAcceptanceButton();   
            this.UpdateCommandsEnabled();   
        }


        /// <summary>
        /// Sums labour and costs, passes the sum with VAT to GetNetPrice, adds materials, then
        /// derives VAT and gross from the approximated net.
        /// </summary>
        public TotalsRepairComputation ComputeRepairTotals ()
        {
            if(this._initPhase){
                return null;
            }

            decimal totalValue;
 			totalValue = 0.00M;
			// TravelTimeFactor's text is parsed with the invariant culture, so it must use '.' as
			// the decimal separator or decimal.Parse throws. Example: travel 2 with factor "1.5"
			// gives 3; 30 work minutes at rate 80 gives 30*80/60 = 40; additional 10 and one extra
			// entry of price 5 and quantity 2 give 10 more, so 63 goes to GetNetPrice.
			totalValue = ComputingUtility.GetNetPrice(0.00M + this.TravelTimeValue*decimal.Parse(this.TravelTimeFactor.GetSelectedEntryText(), CultureInfo.InvariantCulture)+this.WorkMinutesValue*this.WorkTimeValue/60M +
                        this.AdditionalCostValue + this.ExtraCostValue + this.MeasurementCostValue +
                        this.MoreAdditionalCostEntries.Sum(entry => entry.Price*entry.Quantity),this.getVAT());
			// Material lines are added after GetNetPrice, so they never go through it; each line
			// adds FinalPrice times Quantity.
			totalValue += this.RepairMaterialEntries.Sum(entry => entry.FinalPrice*entry.Quantity);
				
            TotalsRepairComputation result = new TotalsRepairComputation();
			// VAT is computed from the approximated net, not the raw sum. Example: net 100 with
			// VAT 8 gives vatvalue 8 and totGross 108, and that gross is passed to final5CentRound
			// for the rounded figure.
			result.totNet = ComputingUtility.DoApproximation(totalValue);
			result.vatvalue = ComputingUtility.DoApproximation(result.totNet*this.getVAT()/100);
            result.totGross = result.totNet + result.vatvalue;
			result.totGrossRounded = this.final5CentRound(result.totGross);   

            return result;

        }


        /// <summary>
        /// Copies computed totals onto RepairProp; a null result, as returned during the init
        /// phase, leaves the shown values unchanged.
        /// </summary>
        public void PutRepairTotalsOnScreen(TotalsRepairComputation result)
        {

            if(result == null) {
                return;
            }
            this.RepairProp.TotNet = result.totNet;
			this.RepairProp.Vatvalue = result.vatvalue;
			this.RepairProp.TotGross = result.totGross;  
			this.RepairProp.TotGrossRounded = result.totGrossRounded;   


            

            
        }




    }
}

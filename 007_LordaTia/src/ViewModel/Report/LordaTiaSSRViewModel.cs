/*
 * Backs a sales service report screen. It gathers the sold materials, the invoice, customer and
 * owner contacts, a payment method and optional PDF e-mail details, and keeps the price summary
 * recomputed as these change. The constructor loads the VAT rate and payment methods for the
 * working country, then fills contacts and the latest SAR closed report from the task. Material
 * add and edit screens report back through events that update SoldMaterials and recompute
 * ReportPrices. Confirm runs CheckReport, flattens everything into MTaskReport entries, sends them
 * with the used materials in the background, subtracts those quantities from local inventory and
 * then opens a task list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;

using MOT;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Managers;
using MOT.Model;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Task;
using MOT.ViewModel.Utility;
using MOT.ViewModel.TaskList;

using EvveTra.Communication.Datatypes.Report;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.ViewModel;
using System.Text.RegularExpressions;
using System.ComponentModel;
using static EvveTra.Communication.MonoServiceEvveTra;

namespace LordaTia.ViewModel.Report
{
	public class LordaTiaSSRViewModel : EvviRel.AppBase.X.XViewModel
	{
		/// <summary>
		/// Marker name that MaterialChangeCommand passes to BackToPreviousMarker before opening the
		/// material edit screen.
		/// </summary>
		public const string Stackmark = "LordaTiaSSRViewModel";
		/// <summary>
		/// Field name of the VAT percentage list of values in the constructor, and of the VAT
		/// amount entry in COSTS_CAT in SaveData.
		/// </summary>
		public const string VAT = "TAX";
		public const string PAYMENT_METHOD = "PAYMENT_METHOD";

		/// <summary>
		/// Report names returned by GetReportName; the same names with "SSR" replaced by "SAR"
		/// select the VAT list of values.
		/// </summary>
		protected const string SSR_DE = "SSR_DE";
		protected const string SSR_CH = "SSR_CH";
		protected const string SSR_NL = "SSR_NL";
		protected const string SSR_BE = "SSR_BE";
		protected const string SSR_FR = "SSR_FR";
		protected const string SSR_AT = "SSR_AT";

		/// <summary>
		/// Maps the working country to its report name by exact, case-sensitive comparison, so "DE"
		/// gives "SSR_DE" and any other country, including "de", falls back to "SSR". It is
		/// re-evaluated on every call, so a change of WorkingCountry changes the result.
		/// </summary>
		public string GetReportName()
		{
			if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "DE") {
				return SSR_DE;
			}
			else if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "CH") {
				return SSR_CH;
			}
			else if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "NL") {
				return SSR_NL;
			}
			else if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "BE") {
				return SSR_BE;
			}
			else if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "FR") {
				return SSR_FR;
			}
			else if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "AT") {
				return SSR_AT;
			}
			else {
				return "SSR";
			}
		}
		//--------------------------------------------
		// materiali 
		public RelayCommand AddSoldMaterialCommand { get; private set; }

		//--------------------------------------------

		public LordaTiaSSRViewModel(MWCTaskSe task, bool useTaskContactInformation)
		{
			// The confirm flow runs OnOkPre, then OnOkBackground, then OnOkPost; the pre step's
			// result value is the MTaskReport that the background step sends.
			ConfirmCommand.OnEvent.OnEventPre = OnOkPre;
			ConfirmCommand.OnEvent.OnEventBackground = OnOkBackground;
			ConfirmCommand.OnEvent.OnEventPost = OnOkPost;

			CancelCommand.OnEvent.OnEventPre = OnCancel;

			wcTask = task;

			//materials part
			AddSoldMaterialCommand = new RelayCommand(OnAddSoldMaterial);
			// Payment methods are loaded before any pricing or contact setup, so PaymentMethod
			// exists when CheckReport and SaveData read its selected code.
			LoadLOVs();
			IsBinlocationVisible = true;

			// ReportPrices must exist before InitValues runs, because InitValues calls
			// ComputePrices, which reads and writes it.
			ReportPrices = new WCReportPricing();
			// Lets an edited total on ReportPrices drive a back-calculation of the additional
			// discount. While ComputePrices itself writes these totals, _isComputePricesDisabled
			// is set, so the handler's calls return at once instead of re-entering.
			ReportPrices.PropertyChanged += delegate(System.Object sender, System.ComponentModel.PropertyChangedEventArgs args) {
				if(args.PropertyName == "TotalWithDiscountAndGross") {
					ComputePrices(TOTAL_WITH_DISCOUNT_GROSS, ReportPrices.TotalWithDiscountAndGross.ToString(CultureInfo.InvariantCulture));
				}
				if(args.PropertyName == "TotalWithDiscountAndNetto") {
					ComputePrices(TOTAL_WITH_DISCOUNT_NETTO, ReportPrices.TotalWithDiscountAndNetto.ToString(CultureInfo.InvariantCulture));
				}
			};

			// For a German report, "SSR_DE" becomes "SAR_DE", so the VAT rate is shared with the
			// SAR report of the same country.
			List<MLOVEntry> vat = MOT.MLApplication.MLInstance.LOVManager.GetLov(GetReportName().Replace("SSR", "SAR"), VAT);
			// Exactly one VAT entry is required; zero or several stop construction with an
			// exception.
			if(vat.Count != 1) {
				throw new MOT.Model.IllegalStateException("Cannot find the VAT %.");
			}
			// The entry's Code is parsed as a decimal percentage with invariant culture; for
			// example, a Code of "19.0" gives 19.0M, used later as rate/100 and as (100 + rate) in
			// the gross-to-net step.
			_vatPerc = Decimal.Parse(vat[0].Code, CultureInfo.InvariantCulture);

			// Only for France are material prices stored gross, with VAT included. The flag
			// decides whether prices are converted when materials are added, summed and saved.
			_materialPriceIncludesVat = (MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "FR");

			// Runs last because it needs _vatPerc, _materialPriceIncludesVat and ReportPrices
			// already set.
			InitValues(useTaskContactInformation);
		}
		/// <summary>
		/// Builds a fresh ComboInfo holding the PAYMENT_METHOD list for the current report name; no
		/// entry is selected here.
		/// </summary>
		private void LoadLOVs()
		{
			PaymentMethod = new ComboInfo();
			PaymentMethod.ListLOV = MOT.MLApplication.MLInstance.LOVManager.GetLov(GetReportName(), PAYMENT_METHOD);
		}

		public bool IsBinlocationVisible
		{
			get { return _isBinLocationVisible; }
			set { SetProperty(ref _isBinLocationVisible, value, "IsBinlocationVisible"); }
		}
		/// <summary>
		/// Opens the edit screen for the material at materialIndex, which must be a valid position
		/// in SoldMaterials.ListMaterials. The index travels in the args as indexInList, so
		/// OnUpdateMaterialAdded updates the same entry.
		/// </summary>
		public void MaterialChangeCommand(int materialIndex)
		{
			SaleMaterial m = SoldMaterials.ListMaterials[materialIndex];
			var material = m.MaterialMaster;
			MaterialAddUpdateArgs material_args = new MaterialAddUpdateArgs {
				binLocationId = m.BinLocationId, binLocationName = m.BinLocationName, Material = material, discount = m.Discount, finalPrice = m.FinalPrice, quantity = m.Quantity, indexInList = materialIndex
			};

			// The editor receives the VAT mode and rate, so it can handle the price values it is
			// given under the same VAT rules as this screen.
			EvveTra.EvveTraMaterialEditViewModel controller = new EvveTra.EvveTraMaterialEditViewModel(material_args, _materialPriceIncludesVat, _vatPerc);

			controller.UpdateMaterialAdded += OnUpdateMaterialAdded;
			XScreen xe = MOT.MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/MaterialsEdit.html", controller, null, "EvveTraMaterialEditViewModel");
			// Unwinds navigation to this screen's marker before pushing the editor, so the edit
			// screen sits directly above this one.
			XApplication.Instance.BackToPreviousMarker(Stackmark, true);
			XApplication.Instance.NavigateTo(xe, NavigationType.Back);
		}
		/// <summary>
		/// Applies an edit from the material edit screen. A quantity of 0 removes the entry;
		/// otherwise quantity, final price and discount are stored as received, without the gross
		/// conversion that OnNewMaterialAdded applies. Prices are then recomputed.
		/// </summary>
		private void OnUpdateMaterialAdded(object sender, MaterialAddUpdateArgs args)
		{
			SaleMaterial mm = SoldMaterials.ListMaterials[args.indexInList];
			if(mm == null) {
				EvviRel.AppBase.Log.Logger.error("You shond never be here!!!!!");
			}
			if(args.quantity == 0) {
				SoldMaterials.ListMaterials.Remove(mm);
			}
			else {
				mm.Quantity = args.quantity;
				mm.FinalPrice = args.finalPrice;
				mm.Discount = args.discount;
				// For NL and BE a free material only gets an informational message here;
				// CheckReport is what refuses the report on confirm.
				if(mm.FinalPrice == 0.0M) {
					if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "NL" || MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "BE") {
						MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("SSR_InvalidMaterialDiscount", "You cannot add a material for free."), MessageType.Info);
					}
				}
			}
			ComputePrices();
		}
		/// <summary>
		/// Opens the material search screen, after unwinding navigation to the task materials
		/// marker. New picks come back through OnNewMaterialAdded.
		/// </summary>
		private void OnAddSoldMaterial(object userdata)
		{
			EvveTra.EvveTraMaterialSearchViewModel controller = EvveTra.EvveTraApplication.EvveTraInstance.EvveTraViewModelFactory.CreateMaterialSearchViewModel();
			controller.NewMaterialAdded += OnNewMaterialAdded;
			XScreen xs = (EvveTra.EvveTraApplication.EvveTraInstance.XViewFatory as EvveTra.EvveTraViewFactory).CreateMaterialSearchViewScreen(controller);
			XApplication.Instance.BackToPreviousMarker(MLAbstractTaskMaterialsViewModel.StackMark, true);
			XApplication.Instance.NavigateTo(xs, NavigationType.Back);
		}
		private void OnNewMaterialAdded(object sender, MaterialAddUpdateArgs updateArgs)
		{
			// Appends the picked material. When prices include VAT (France), the received discount
			// and final price are converted with GetGrossPrice before storing, so the list holds
			// gross values that ComputePrices and SaveData convert back to net.
			SoldMaterials.ListMaterials.Add(new SaleMaterial {
				BinLocationId = updateArgs.binLocationId, BinLocationName = updateArgs.binLocationName, Discount = _materialPriceIncludesVat ? EvveTra.ComputingUtility.GetGrossPrice(updateArgs.discount, _vatPerc) : updateArgs.discount, FinalPrice = _materialPriceIncludesVat ? EvveTra.ComputingUtility.GetGrossPrice(updateArgs.finalPrice, _vatPerc) : updateArgs.finalPrice, MaterialMaster = updateArgs.Material, Quantity = updateArgs.quantity
			});
			ComputePrices();
		}
		/// <summary>
		/// Re-reads the user grant on every access; a missing grant counts as false. SaveData uses
		/// it to decide which e-mail values to write.
		/// </summary>
		public bool ShowEmailingPDF
		{
			get {
				bool showIt = Model.WCUserGrantsSE.hasGrant("MonoMOT.WC_ENABLE_SAR_PDF_VIA_EMAIL", false);

				return showIt;
			}
		}
		public bool IsValidEmail {
			get { return _isValidEmail; }
			set { SetProperty(ref _isValidEmail, value, "IsValidEmail"); }
		}
		public bool SendPdfViaEmail {
			get { return _sendPdfViaEmail; }
			set { SetProperty(ref _sendPdfViaEmail, value, "SendPdfViaEmail"); }
		}
		public string SendPdfViaEmailAddress {
			get { return _sendPdfViaEmailAddress; }
			set {
				SetProperty(ref _sendPdfViaEmailAddress, value, "SendPdfViaEmailAddress");
				IsValidEmail = !value.IsNullOrEmpty() && Regex.IsMatch(value,
				   @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
				   RegexOptions.IgnoreCase);
			}
		}

		public bool IsShowOwner
		{
			get { return _isShowOwner; }
			set { SetProperty(ref _isShowOwner, value, "IsShowOwner"); }
		}

		public ContactPanel OwnerContactPanel
		{
			get { return _ownerContactPanel; }
			set { SetProperty(ref _ownerContactPanel, value, "OwnerContactPanel"); }
		}

		public ContactPanel CustomerContactPanel
		{
			get { return _customerContactPanel; }
			set { SetProperty(ref _customerContactPanel, value, "CustomerContactPanel"); }
		}

		public ContactPanel InvoiceContactPanel {
			get { return _invoiceContactPanel; }
			set { SetProperty(ref _invoiceContactPanel, value, "InvoiceContactPanel"); }
		}

		/// <summary>
		/// Evaluated once, when the object is created, so later changes to WorkingCountry have no
		/// effect. Both flags are false only for NL and BE.
		/// </summary>
		public bool HeaderDiscountEnabled { get; } = MOT.MLApplication.MLInstance.Preferences.WorkingCountry != "NL" &&
																								 MOT.MLApplication.MLInstance.Preferences.WorkingCountry != "BE";
		public bool ContactEditable { get; } = MOT.MLApplication.MLInstance.Preferences.WorkingCountry != "NL" &&
																					 MOT.MLApplication.MLInstance.Preferences.WorkingCountry != "BE";

		public string InvoiceContactLanguage { 
			get { return _invoiceContactLanguage; }
			set { SetProperty(ref _invoiceContactLanguage, value, "InvoiceContactLanguage"); }
		}
		public string CustomerContactLanguage {
			get { return _customerContactLanguage; }
			set { SetProperty(ref _customerContactLanguage, value, "CustomerContactLanguage"); }
		}
		public string OwnerContactLanguage
		{
			get { return _ownerContactLanguage; }
			set { SetProperty(ref _ownerContactLanguage, value, "OwnerContactLanguage"); }
		}

		public SaleMaterialList SoldMaterials {
			get { return _soldMaterials; }
			set { SetProperty(ref _soldMaterials, value, "SoldMaterials"); }
		}

		public WCReportPricing ReportPrices {
			get { return _reportPrices; }
			set { SetProperty(ref _reportPrices, value, "ReportPrices"); }
		}

		/// <summary>
		/// The setter always triggers a full ComputePrices, which raises change notices for
		/// ReportPrices and AdditionalDiscount.
		/// </summary>
		public string AdditionalDiscount {
			get { return _additionalDiscount; }
			set { SetProperty(ref _additionalDiscount, value, "AdditionalDiscount"); ComputePrices(); }
		}

		public ComboInfo PaymentMethod {
			get { return _paymentMethod; }
			set { SetProperty(ref _paymentMethod, value, "PaymentMethod"); }
		}

		/// <summary>
		/// Returns the value of the first entry whose category, field name and sequence all match.
		/// A null sequence matches only entries with a null Sequence. A missing entry or a null
		/// value gives defaultValueIfMissing.
		/// </summary>
		protected string PullEntryValue(MReport r, string category, string fieldname, int? sequence, string defaultValueIfMissing = "")
		{
			MReportEntry entry = r.Entries.FirstOrDefault(re => re.Category == category && re.Fieldname == fieldname && re.Sequence == sequence);
			if(entry == null || entry.Fieldvalue == null) {
				return defaultValueIfMissing;
			}
			return entry.Fieldvalue;
		}
		/// <summary>
		/// Appends without checking for an existing entry with the same keys, so pushing twice
		/// stores two entries.
		/// </summary>
		protected void PushEntryValue(MTaskReport r, string category, string fieldname, string fieldvalue, int? sequence)
		{
			r.Entries.Add(new MReportEntry { Category = category, Fieldname = fieldname, Fieldvalue = fieldvalue, Sequence = sequence });
		}

		#region private

		/// <summary>
		/// The commands get their handlers in the constructor and are placed on the screen by
		/// AssignMenuCommands.
		/// </summary>
		private MMenuCommand ConfirmCommand = new MMenuCommand(MApplication.GuiTranslate("Confirm", "Confirm"), null);
		private MMenuCommand CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), null);
		private bool _isBinLocationVisible = true;

		/// <summary>
		/// Re-entry guard: true while ComputePrices writes ReportPrices, so the PropertyChanged
		/// handler's call to ComputePrices(int, string) returns without acting.
		/// </summary>
		private bool _isComputePricesDisabled = false;

		private MWCTaskSe wcTask;

		private bool _isValidEmail;
		private bool _sendPdfViaEmail;
		private string _sendPdfViaEmailAddress;

		private bool _materialPriceIncludesVat;

		/// <summary>
		/// The most recent closed report of the task whose template name starts with "SAR_", or
		/// null. SaveData writes its id as ORIGINAL_SOR_ID.
		/// </summary>
		private MWCClosedTaskReportInfo sarReport = null;

		#region contacts
		private bool _isShowOwner;

		private ContactPanel _ownerContactPanel;
		private ContactPanel _customerContactPanel;
		private ContactPanel _invoiceContactPanel;
		private string _invoiceContactLanguage;
		private string _customerContactLanguage;
		private string _ownerContactLanguage;

		private SaleMaterialList _soldMaterials;
		#endregion
		#region summary

		protected WCReportPricing _reportPrices;
		protected String _additionalDiscount;

		private ComboInfo _paymentMethod;
		/// <summary>
		/// Fixed currency, written unchanged as the CURRENCY entry.
		/// </summary>
		private string _sarCurrency = "EUR";
		/// <summary>
		/// Selectors for ComputePrices(int, string). InitValues also uses the values of the last
		/// two, 20 and 30, as contact types.
		/// </summary>
		protected const int TOTAL_WITH_DISCOUNT_NETTO = 10;
		protected const int TOTAL_WITH_DISCOUNT_GROSS = 20;
		protected const int ADDITIONAL_DISCOUNT = 30;
		protected decimal _vatPerc;
		/// <summary>
		/// A single report object reused across confirms; SaveData clears its entries before
		/// refilling them.
		/// </summary>
		private MTaskReport report;
		#endregion

		/// <summary>
		/// Fills the contact panels, the PDF e-mail state and the latest SAR report, then starts an
		/// empty material list with a zero additional discount and computes the initial prices.
		/// Without task information, every panel wraps an empty MTaskContact and the three
		/// languages stay unset.
		/// </summary>
		private void InitValues(bool useTaskContactInformation)
		{
			// SingleOrDefault gives null when no contact has the type, and throws when more than
			// one has it. Contact types 20, 40 and 30 are used.
			MTaskContact invoiceContact = (useTaskContactInformation && wcTask != null) ? wcTask.Contacts.SingleOrDefault(c => c.ContactType == TOTAL_WITH_DISCOUNT_GROSS) : null;
			MTaskContact associateContact = (useTaskContactInformation && wcTask != null) ? wcTask.Contacts.SingleOrDefault(c => c.ContactType == 40) : null;
			MTaskContact additionalContact = (useTaskContactInformation && wcTask != null) ? wcTask.Contacts.SingleOrDefault(c => c.ContactType == ADDITIONAL_DISCOUNT) : null;

			CustomerContactPanel = (invoiceContact != null) ? new ContactPanel(invoiceContact) : new ContactPanel(new MTaskContact());

			// Outside France, the owner and invoice panels are both built from the type-20
			// contact, each in its own ContactPanel. France takes the owner from type 40 and the
			// invoice contact from type 30.
			if (GetReportName() != SSR_FR) {
				OwnerContactPanel = (invoiceContact != null) ? new ContactPanel(invoiceContact) : new ContactPanel(new MTaskContact());
				InvoiceContactPanel = (invoiceContact != null) ? new ContactPanel(invoiceContact) : new ContactPanel(new MTaskContact());
			}
			else {
				OwnerContactPanel = (associateContact != null) ? new ContactPanel(associateContact) : new ContactPanel(new MTaskContact());
				InvoiceContactPanel = (additionalContact != null) ? new ContactPanel(additionalContact) : new ContactPanel(new MTaskContact());
			}

			SendPdfViaEmail = ShowEmailingPDF && !SendPdfViaEmailAddress.IsNullOrEmpty();
			// Assigning runs the setter, so IsValidEmail also becomes false here.
			SendPdfViaEmailAddress = "";
			report = new MTaskReport { Entries = new List<MReportEntry>() };
			// take sar 
			if(useTaskContactInformation && wcTask != null) {
				sarReport = null;
				// Keeps the candidate with the latest CreationDate. With dates d1 < d2, d1 is
				// taken first and then replaced by d2. On equal dates the one found first stays.
				foreach(MWCClosedTaskReportInfo r in wcTask.ClosedTaskReportInfo.FindAll(r => r.ReportTemplateName.StartsWith("SAR_"))) {
					if(sarReport != null && (!(sarReport.CreationDate < r.CreationDate)) )
						continue;

					sarReport = r;
				}
				// Any exception while reading a language, such as missing contact information,
				// leaves that language as an empty string.
				try {
					InvoiceContactLanguage = InvoiceContactPanel.Contact.ContactInformation.Language;
				}
				catch(Exception) {
					InvoiceContactLanguage = "";
				}
				try {
					CustomerContactLanguage = CustomerContactPanel.Contact.ContactInformation.Language;
				}
				catch(Exception) {
					CustomerContactLanguage = "";
				}
				try {
					OwnerContactLanguage = OwnerContactPanel.Contact.ContactInformation.Language;
				}
				catch(Exception) {
					OwnerContactLanguage = "";
				}
			}
			SoldMaterials = new SaleMaterialList();

			// Setting the discount already triggers ComputePrices through the setter; the explicit
			// call after it computes the same values again.
			AdditionalDiscount = "0.00";
			ComputePrices();
		}
		/// <summary>
		/// Recomputes every total from the material list and the current TotalAdditionalDiscount.
		/// It mutes the view model's change notices and the back-calculation handler, then raises
		/// one notice each for ReportPrices and AdditionalDiscount at the end.
		/// </summary>
		private void ComputePrices()
		{
			IsPropertyChangedDisabled = true;
			_isComputePricesDisabled = true;
			Decimal sum = 0; Decimal sumDiscount = 0;
			foreach(SaleMaterial m in SoldMaterials.ListMaterials) {
				// The discount is per unit, so it is multiplied by the quantity and never drops
				// below 0. For FinalPrice 10, Discount 2 and Quantity 3: discount 6 and sum += 30
				// + 6 = 36, so sum is the total before discounts.
				Decimal discount = Math.Max(0, m.Discount * m.Quantity);
				sumDiscount += discount;
				sum += m.FinalPrice * m.Quantity + discount;
			}
			// In France the summed prices are gross and are turned into net here, so every
			// following total is net-based.
			ReportPrices.TotalMaterialsPriceNoDiscount = _materialPriceIncludesVat ? EvveTra.ComputingUtility.GetNetPrice(sum, _vatPerc) : sum;
			ReportPrices.TotalNetPrice = ReportPrices.TotalMaterialsPriceNoDiscount;
			ReportPrices.TotalMaterialDiscountNetto = _materialPriceIncludesVat ? EvveTra.ComputingUtility.GetNetPrice(sumDiscount, _vatPerc) : sumDiscount;
			ReportPrices.TotalGrossPrice = EvveTra.ComputingUtility.GetGrossPrice(ReportPrices.TotalNetPrice, _vatPerc);

			// The netto total is the net total minus both discounts. For a net total of 100,
			// material discount 10 and additional discount 5, it is 85.
			ReportPrices.TotalWithDiscountAndNetto = ReportPrices.TotalNetPrice - (ReportPrices.TotalAdditionalDiscount + ReportPrices.TotalMaterialDiscountNetto);

			// VAT is the percentage of the discounted net total. At a rate of 19, 85 gives 16.15
			// before rounding, and the gross total is 16.15 + 85 = 101.15.
			ReportPrices.TotalVATValue = EvveTra.ComputingUtility.DoApproximation((ReportPrices.TotalWithDiscountAndNetto * _vatPerc) / 100);
			ReportPrices.TotalWithDiscountAndGross = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalVATValue + ReportPrices.TotalWithDiscountAndNetto);

			// Every total is passed through DoApproximation after the derived values are built, so
			// the derived values use the unrounded intermediate sums.
			ReportPrices.TotalNetPrice = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalNetPrice);
			ReportPrices.TotalMaterialDiscountNetto = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalMaterialDiscountNetto);
			ReportPrices.TotalGrossPrice = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalGrossPrice);
			ReportPrices.TotalWithDiscountAndNetto = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndNetto);
			ReportPrices.TotalVATValue = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalVATValue);
			ReportPrices.TotalWithDiscountAndGross = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalWithDiscountAndGross);
			ReportPrices.TotalAdditionalDiscount = EvveTra.ComputingUtility.DoApproximation(ReportPrices.TotalAdditionalDiscount);
			IsPropertyChangedDisabled = false;
			OnPropertyChanged("ReportPrices");
			OnPropertyChanged("AdditionalDiscount");
			_isComputePricesDisabled = false;
		}

		/// <summary>
		/// Handles a user edit of one total by working out the additional discount that yields it,
		/// then recomputes everything. Calls made while ComputePrices is writing totals return at
		/// once.
		/// </summary>
		protected void ComputePrices(int specificChangeField, String value)
		{
			if(_isComputePricesDisabled)
				return;
			_isComputePricesDisabled = true;
			// The value comes from the handler formatted with invariant culture, so it is parsed
			// back the same way.
			decimal doubleValue = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			switch(specificChangeField) {
				case TOTAL_WITH_DISCOUNT_NETTO:
					// Out-of-range entries only overwrite TotalWithDiscountAndNetto.
					// TotalAdditionalDiscount keeps its old value, and the closing ComputePrices
					// derives the netto total from it again.
					if(doubleValue < 0) {
						ReportPrices.TotalWithDiscountAndNetto = 0.0M;
					}
					else if(doubleValue > ReportPrices.TotalNetPrice) {
						ReportPrices.TotalWithDiscountAndNetto = ReportPrices.TotalNetPrice;
					}
					else {
						// For a net total of 100, material discount 10 and an entered netto of 80,
						// the additional discount becomes 100 - (10 + 80) = 10, and the recompute
						// gives back 80.
						ReportPrices.TotalAdditionalDiscount = ReportPrices.TotalNetPrice - (ReportPrices.TotalMaterialDiscountNetto + ReportPrices.TotalWithDiscountAndNetto);
					}
					break;
				case TOTAL_WITH_DISCOUNT_GROSS:
					// Converts the entered gross value to net for the range check. At a rate of
					// 19, 119 gives 119 * 100 / 119 = 100.00, rounded to 2 places.
					decimal values_gross_netto = System.Math.Round(doubleValue * 100 / (100 + _vatPerc), 2);
					if(values_gross_netto < 0) {
						ReportPrices.TotalWithDiscountAndNetto = 0.0M;
					}
					else if(values_gross_netto > ReportPrices.TotalNetPrice) {
						ReportPrices.TotalWithDiscountAndNetto = ReportPrices.TotalNetPrice;
					}
					else {
						// The discount is derived from the gross total currently held by
						// ReportPrices through GetNetPrice, not from the rounded value checked
						// above.
						Decimal netPrice = EvveTra.ComputingUtility.GetNetPrice(ReportPrices.TotalWithDiscountAndGross, _vatPerc);
						ReportPrices.TotalAdditionalDiscount = ReportPrices.TotalNetPrice - (ReportPrices.TotalMaterialDiscountNetto + netPrice);
					}
					break;
				case ADDITIONAL_DISCOUNT:
					ComputePrices();
					break;
			}
			// The guard is cleared before the final recompute, because ComputePrices sets and
			// clears it itself.
			_isComputePricesDisabled = false;
			ComputePrices();
		}

		/// <summary>
		/// Returns to the previous screen and reports the event as canceled.
		/// </summary>
		private EventResult OnCancel(MEvent ev)
		{

			XApplication.Instance.BackToPreviousScreen();
			return EventResult.Canceled();
		}

		/// <summary>
		/// Validates first. On success, SaveData's report becomes the result value that
		/// OnOkBackground casts back to MTaskReport.
		/// </summary>
		private EventResult OnOkPre(MEvent ev)
		{
			if(!CheckReport()) {
				return EventResult.Canceled();
			}
			return EventResult.OK(SaveData());
		}

		/// <summary>
		/// Builds the request from the saved report and the current materials. Each material is
		/// booked against the current van stock, and its quantity is subtracted from local
		/// inventory at its bin location. The report is then sent asynchronously, and
		/// synchronization is forced.
		/// </summary>
		private EventResult OnOkBackground(MEvent ev, EventResult param)
		{
			StoreSalesServiceReportRequest sroc = new StoreSalesServiceReportRequest();
			sroc.MotTime = DateTime.Now;
			sroc.SsrReport = (MTaskReport)param.ResultValue;
			sroc.UsedMaterials = new List<MUsedMaterial>();
			foreach(SaleMaterial m in SoldMaterials.ListMaterials) {
				sroc.UsedMaterials.Add(new MUsedMaterial { BinLocationId = m.BinLocationId, BinLocationKey = m.BinLocationName, MaterialMasterId = m.MaterialMaster.Id, Quantity = m.Quantity, StorageLocationId = VanstockManager.Instance.Vanstock.Id });
				// The negative quantity lowers local stock; for Quantity 2 the change passed is
				// -2.
				InventoryStorage.Instance.UpdateQuantity(m.MaterialMaster.Id, -m.Quantity, "", m.BinLocationId);
			}
			EvveTraInstance.SendSalesReport<LordaTiandSSRAsyncHandler>(new LordaTiandSSRAsyncHandler(), sroc);
			MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsyncAll();
			return EventResult.OK(report);
		}
		/// <summary>
		/// After a successful confirm, opens the task list of type 4.
		/// </summary>
		private void OnOkPost(MEvent ev, EventResult param)
		{
			//open appriopriate task
			MLTaskListType selectedOption = new MLTaskListType(4);
			MLApplication.MLInstance.OpenTaskList(selectedOption);
		}
		#region saving section
		/// <summary>
		/// Runs the checks in order and stops at the first failure, showing its message: a payment
		/// method must be selected, the e-mail must be valid when PDF sending is on, and for NL and
		/// BE no material may have a final price of 0.
		/// </summary>
		private bool CheckReport()
		{
			if(PaymentMethod.GetSelectedEntryCode() == null) {
				MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Payment method");
				return false;
			}
			if(SendPdfViaEmail) {
				if(SendPdfViaEmailAddress.IsNullOrEmpty() || !IsValidEmail) {
					MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SOR_CHECKREPORT", "Missing mandatory field: ") + "Wrong email format or empty");
					return false;
				}
			}
			if(SoldMaterials.ListMaterials.Any(m => m.FinalPrice == 0.0M)) {
				if(MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "NL" || MOT.MLApplication.MLInstance.Preferences.WorkingCountry == "BE") {
					MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("SSR_InvalidMaterialDiscount", "You cannot add a material for free."), MessageType.Info);
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Rebuilds the report entries from scratch in a fixed order: header values, the billing,
		/// customer and owner addresses, one group per material, the cost totals, the cash book
		/// values and the e-mail flags. Header and cost entries have no sequence.
		/// </summary>
		private MTaskReport SaveData()
		{
			report.Entries.Clear();
			if(wcTask != null) {
				PushEntryValue(report, "-", "TASK_EXTID2", wcTask.ExternalId2, null);
			}

			if(sarReport != null) {
				PushEntryValue(report, "-", "ORIGINAL_SOR_ID", sarReport.ReportId.ToString(), null);
			}

			PushEntryValue(report, "-", "USED_VANSTOCK", VanstockManager.Instance.Vanstock.LicensePlateNr, null);

			// Each address panel is read through Contact.ContactInformation. A contact change
			// choice is written only when the panel is editable, otherwise an empty string.
			PushEntryValue(report, "BILL_ADDR", "FIRST_NAME", InvoiceContactPanel.Contact.ContactInformation.FirstName, null);
			PushEntryValue(report, "BILL_ADDR", "LAST_NAME", InvoiceContactPanel.Contact.ContactInformation.LastName, null);
			PushEntryValue(report, "BILL_ADDR", "STREET", InvoiceContactPanel.Contact.ContactInformation.Street, null);
			PushEntryValue(report, "BILL_ADDR", "HOUSENR", InvoiceContactPanel.Contact.ContactInformation.HouseNr, null);
			PushEntryValue(report, "BILL_ADDR", "ZIP", InvoiceContactPanel.Contact.ContactInformation.Zipcode, null);
			PushEntryValue(report, "BILL_ADDR", "CITY", InvoiceContactPanel.Contact.ContactInformation.City, null);
			PushEntryValue(report, "BILL_ADDR", "PHONE", InvoiceContactPanel.Contact.ContactInformation.Phone, null);
			PushEntryValue(report, "BILL_ADDR", "PHONE2", InvoiceContactPanel.Contact.ContactInformation.Phone2, null);
			PushEntryValue(report, "BILL_ADDR", "PHONE3", InvoiceContactPanel.Contact.ContactInformation.Phone3, null);
			PushEntryValue(report, "BILL_ADDR", "EMAIL", InvoiceContactPanel.Contact.ContactInformation.Email, null);
			PushEntryValue(report, "BILL_ADDR", "CONTACTNR", InvoiceContactPanel.Contact.Reference, null);
			PushEntryValue(report, "BILL_ADDR", "INSERT_CHANGE", InvoiceContactPanel.Editable ? InvoiceContactPanel.InsertUpdateChoice : "", null);
			PushEntryValue(report, "BILL_ADDR", "INVOICELANGUAGE", InvoiceContactLanguage, null);

			PushEntryValue(report, "CUST_ADDR", "FIRST_NAME", CustomerContactPanel.Contact.ContactInformation.FirstName, null);
			PushEntryValue(report, "CUST_ADDR", "LAST_NAME", CustomerContactPanel.Contact.ContactInformation.LastName, null);
			PushEntryValue(report, "CUST_ADDR", "STREET", CustomerContactPanel.Contact.ContactInformation.Street, null);
			PushEntryValue(report, "CUST_ADDR", "HOUSENR", CustomerContactPanel.Contact.ContactInformation.HouseNr, null);
			PushEntryValue(report, "CUST_ADDR", "ZIP", CustomerContactPanel.Contact.ContactInformation.Zipcode, null);
			PushEntryValue(report, "CUST_ADDR", "CITY", CustomerContactPanel.Contact.ContactInformation.City, null);
			PushEntryValue(report, "CUST_ADDR", "PHONE", CustomerContactPanel.Contact.ContactInformation.Phone, null);
			PushEntryValue(report, "CUST_ADDR", "PHONE2", CustomerContactPanel.Contact.ContactInformation.Phone2, null);
			PushEntryValue(report, "CUST_ADDR", "PHONE3", CustomerContactPanel.Contact.ContactInformation.Phone3, null);
			PushEntryValue(report, "CUST_ADDR", "EMAIL", CustomerContactPanel.Contact.ContactInformation.Email, null);
			PushEntryValue(report, "CUST_ADDR", "CONTACTNR", CustomerContactPanel.Contact.Reference, null);
			PushEntryValue(report, "CUST_ADDR", "INSERT_CHANGE", CustomerContactPanel.Editable ? CustomerContactPanel.InsertUpdateChoice : "", null);
			PushEntryValue(report, "CUST_ADDR", "CUSTOMERLANGUAGE", CustomerContactLanguage, null);

			PushEntryValue(report, "OWNER_ADDR", "FIRST_NAME", OwnerContactPanel.Contact.ContactInformation.FirstName, null);
			PushEntryValue(report, "OWNER_ADDR", "LAST_NAME", OwnerContactPanel.Contact.ContactInformation.LastName, null);
			PushEntryValue(report, "OWNER_ADDR", "STREET", OwnerContactPanel.Contact.ContactInformation.Street, null);
			PushEntryValue(report, "OWNER_ADDR", "HOUSENR", OwnerContactPanel.Contact.ContactInformation.HouseNr, null);
			PushEntryValue(report, "OWNER_ADDR", "ZIP", OwnerContactPanel.Contact.ContactInformation.Zipcode, null);
			PushEntryValue(report, "OWNER_ADDR", "CITY", OwnerContactPanel.Contact.ContactInformation.City, null);
			PushEntryValue(report, "OWNER_ADDR", "PHONE", OwnerContactPanel.Contact.ContactInformation.Phone, null);
			PushEntryValue(report, "OWNER_ADDR", "PHONE2", OwnerContactPanel.Contact.ContactInformation.Phone2, null);
			PushEntryValue(report, "OWNER_ADDR", "PHONE3", OwnerContactPanel.Contact.ContactInformation.Phone3, null);
			PushEntryValue(report, "OWNER_ADDR", "EMAIL", OwnerContactPanel.Contact.ContactInformation.Email, null);
			PushEntryValue(report, "OWNER_ADDR", "CONTACTNR", OwnerContactPanel.Contact.Reference, null);
			PushEntryValue(report, "OWNER_ADDR", "INSERT_CHANGE", OwnerContactPanel.Editable ? OwnerContactPanel.InsertUpdateChoice : "", null);
			PushEntryValue(report, "OWNER_ADDR", "OWNERLANGUAGE", OwnerContactLanguage, null);

			// The material entries get sequences 0, 1, 2 in list order, so the four values of one
			// material share the same sequence.
			int i = 0;
			foreach(SaleMaterial m in SoldMaterials.ListMaterials) {
				// French prices are stored gross and are written here as net, so saved unit prices
				// and discounts are always net.
				Decimal price = _materialPriceIncludesVat ? EvveTra.ComputingUtility.GetNetPrice(m.FinalPrice, _vatPerc) : m.FinalPrice;
				Decimal discount = _materialPriceIncludesVat ? EvveTra.ComputingUtility.GetNetPrice(m.Discount, _vatPerc) : m.Discount;
				PushEntryValue(report, "SPARE_PART", "MATERIALNR", m.MaterialMaster.MaterialKey, i);
				PushEntryValue(report, "SPARE_PART", "QUANTITY", m.Quantity.ToString(CultureInfo.InvariantCulture), i);
				PushEntryValue(report, "SPARE_PART", "UNIT_PRICE", price.ToString(CultureInfo.InvariantCulture), i);
				PushEntryValue(report, "SPARE_PART", "DISCOUNT", discount.ToString(CultureInfo.InvariantCulture), i);
				i++;
			}

			// Totals are taken from ReportPrices as last computed and written with invariant
			// culture, so the decimal separator is a dot.
			PushEntryValue(report, "COSTS_CAT", "BRUTTO", Convert.ToString(ReportPrices.TotalNetPrice, CultureInfo.InvariantCulture), null);
			PushEntryValue(report, "COSTS_CAT", "DISCOUNT", Convert.ToString(ReportPrices.TotalAdditionalDiscount, CultureInfo.InvariantCulture), null);
			PushEntryValue(report, "COSTS_CAT", "MATERIAL_DISCOUNT", Convert.ToString(ReportPrices.TotalMaterialDiscountNetto, CultureInfo.InvariantCulture), null);
			PushEntryValue(report, "COSTS_CAT", "EXCL", Convert.ToString(ReportPrices.TotalWithDiscountAndNetto, CultureInfo.InvariantCulture), null);
			PushEntryValue(report, "COSTS_CAT", "INCL", Convert.ToString(ReportPrices.TotalWithDiscountAndGross, CultureInfo.InvariantCulture), null);
			PushEntryValue(report, "COSTS_CAT", VAT, Convert.ToString(ReportPrices.TotalVATValue, CultureInfo.InvariantCulture), null);
			PushEntryValue(report, "COSTS_CAT", "TAX_RATE", Convert.ToString(_vatPerc, CultureInfo.InvariantCulture), null);
			PushEntryValue(report, "COSTS_CAT", "CURRENCY", _sarCurrency, null);
			PushEntryValue(report, "COSTS_CAT", "MATERIALS_COST", Convert.ToString(ReportPrices.TotalMaterialsPriceNoDiscount, CultureInfo.InvariantCulture), null);
			// Travel, vehicle, special travel and additional costs are always written as "0.00".
			PushEntryValue(report, "COSTS_CAT", "TRAVEL_TOTAL_PRICE", "0.00", null);
			PushEntryValue(report, "COSTS_CAT", "VEHICLE_COST", "0.00", null);
			PushEntryValue(report, "COSTS_CAT", "SPECIALTRAVEL_TOTAL_PRICE", "0.00", null);
			PushEntryValue(report, "COSTS_CAT", "ADDITIONAL_COST", "0.00", null);
			// The cash book uses sequence 0, and its amount is the gross total after discounts.
			PushEntryValue(report, "CASH_BOOK_CAT", PAYMENT_METHOD, PaymentMethod.GetSelectedEntryCode(), 0);
			PushEntryValue(report, "CASH_BOOK_CAT", "AMOUNT", Convert.ToString(ReportPrices.TotalWithDiscountAndGross, CultureInfo.InvariantCulture), 0);

			// Without the grant, sending is recorded as off and the address as empty, whatever the
			// screen holds. Booleans are written with bool.ToString, as "True" or "False".
			if(!ShowEmailingPDF) {
				PushEntryValue(report, "-", "SEND_PDF_VIA_EMAIL", false.ToString(), null);
				PushEntryValue(report, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", false.ToString(), null);
				PushEntryValue(report, "-", "EMAIL_PDF_ADDRESS", "", null);
			}
			else {
				PushEntryValue(report, "-", "SEND_PDF_VIA_EMAIL", SendPdfViaEmail.ToString(), null);
				PushEntryValue(report, "-", "IS_ALREADY_SENT_PDF_VIA_EMAIL", false.ToString(), null);
				PushEntryValue(report, "-", "EMAIL_PDF_ADDRESS", SendPdfViaEmailAddress, null);
			}

			return report;
		}
		#endregion
		#endregion

		/// <summary>
		/// Places Confirm and then Cancel on the screen's menu; both already have their handlers
		/// from the constructor.
		/// </summary>
		public override void AssignMenuCommands(XScreen xcs)
		{
			xcs.AddMenuElement(ConfirmCommand);
			xcs.AddMenuElement(CancelCommand);
		}
	}
}

/*
 * Three screens for handling instruments: MInstrumentsViewModel searches instruments through
 * MonoService and opens MInstrumentManagementViewModel for the one picked, which acquires it after
 * a confirmation or hands it to MInstrumentReturnViewModel to be returned to a chosen warehouse.
 * Server calls run in the background half of an MEventHandler pair and pass their list to the post
 * half through EventResult.OK. Results travel back through Action callbacks: the return screen
 * reports to the management screen, which forwards both reserve and return results to the list
 * screen so it can swap in the updated instruments. Screens are pushed with STACKMARK values that
 * later BackToPreviousMarker calls refer to.
 */
namespace MOT.ViewModel.Instruments;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using MOT.ViewModel.AvailabilityCheck;

  /// <summary>
  /// Manages a single instrument. It offers Acquire and Return menu entries, and the instrument's
  /// CanReserve and CanReturn flags decide which of the two are visible.
  /// </summary>
  public class MInstrumentManagementViewModel : XViewModel
  {
    public const string STACKMARK = "MInstrumentManagementViewModel";

    public MTask mtask { get; set; }
    private MInstrument _instrumentToManage;
    public MInstrument InstrumentToManage { get { return _instrumentToManage; } set { SetProperty(ref _instrumentToManage, value); } }
    protected MMenuCommand MiReserve = new MMenuCommand(MApplication.GuiTranslate("MInstrumentsViewModel_Reserve", "Acquire"));
    protected MMenuCommand MiReturn = new MMenuCommand(MApplication.GuiTranslate("MInstrumentsViewModel_Return", "Return"));
    public Action<List<MInstrument>> OnCallBackReserve { get; set; }
    public Action<List<MInstrument>> OnCallBackFromReturn { get; set; }
    /// <summary>
    /// The Reserve background step only asks for confirmation. The Return background step does
    /// nothing, and its post step opens the return screen. The instrument passed in must not be
    /// null, because SetMenuVisibilities reads its flags at once.
    /// </summary>
    public MInstrumentManagementViewModel(MInstrument instrumentToManage)
    {
      InstrumentToManage = instrumentToManage;
      MiReserve.OnEvent.OnEventBackground = OnReserveBack;
      MiReturn.OnEvent.OnEventBackground = OnReturnBack;
      MiReturn.OnEvent.OnEventPost = OnOnReturnPost;
      SetMenuVisibilities();
    }

    /// <summary>
    /// The reservation itself runs only through the handler given to the confirm dialog,
    /// OnOkReserveBack then OnOkReservePost. This menu event returns Canceled and carries no
    /// result.
    /// </summary>
    private EventResult OnReserveBack(MEvent ev, EventResult param)
    {
      var eventHandler = new MEventHandler(OnOkReserveBack, OnOkReservePost);
      MApplication.Instance.ShowConfirmMessage(MApplication.Translate("MInstrumentManagementViewModel_MInstrumentConfirmMessageTitle", "Confirm"), MApplication.Translate("MInstrumentManagementViewModel_MInstrumentConfirmMessage", "Do you really want to acquire instrument?"), eventHandler);

      return EventResult.Canceled();
    }

    private EventResult OnOkReserveBack(MEvent ev, EventResult param)
    {
      // The server call takes a list of ids, so here it gets a list holding just this instrument's
      // id.
      var idList = (new List<long?>() { InstrumentToManage.InstrumentId });
      var resultList = MonoService.Instance.ReserveInstrument(idList);
      // A null or empty server reply is shown as a warning and cancels the event, so
      // OnOkReservePost gets no list.
      if (resultList == null || resultList.Count == 0)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("MInstrumentManagementViewModel_MInstrumentManagementTitle", "Warning"), MApplication.Translate("MInstrumentManagementViewModel_MInstrumentManagementMessage", "Server cannot reserve"),
                                          MessageType.Info);
        return EventResult.Canceled();
      }
      return EventResult.OK(resultList);
    }

    /// <summary>
    /// The callback is invoked before any local change and even when res is null. The first
    /// returned instrument then replaces the current one, so the server's updated flags decide the
    /// menu.
    /// </summary>
    private void OnOkReservePost(MEvent ev, EventResult param)
    {
      var res = param.ResultValue as List<MInstrument>;
      OnCallBackReserve?.Invoke(res);
      if (res != null && res.Count > 0)
      {
        InstrumentToManage = res[0];
        SetMenuVisibilities();
        MApplication.Instance.ShowMessage(MApplication.Translate("MInstrumentManagementViewModel_MInstrumentManagementReservedTitle", "Info"), MApplication.Translate("MInstrumentManagementViewModel_MInstrumentManagementReservedMessage", "Instrument reserved"),
                                          MessageType.Info);
      }
    }

    private EventResult OnReturnBack(MEvent ev, EventResult param)
    {
      return EventResult.OK(null);
    }

    /// <summary>
    /// Calls BackToPreviousMarker with this class's STACKMARK, the same marker
    /// MInstrumentsViewModel.SelectInstrument gives this screen. It then pushes a return screen for
    /// this one instrument, with OnCallBackReturn wired to receive its result.
    /// </summary>
    private void OnOnReturnPost(MEvent ev, EventResult param)
    {
      XApplication.Instance.BackToPreviousMarker(STACKMARK, false, null, true);
      var list = new List<MInstrument>();
      list.Add(InstrumentToManage);
      var viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateInstrumentsReturnViewModel(list);
      viewModel.OnCallBackReturn = OnCallBackReturn;
      var page = MLApplication.MLInstance.XViewFatory.CreateInstrumentReturnView(viewModel);
      XApplication.Instance.NavigateTo(page, NavigationType.Back);
    }

    /// <summary>
    /// Forwards the returned list to the list screen, takes its first entry as the current
    /// instrument, refreshes the menu and calls BackToPreviousScreen.
    /// </summary>
    protected void OnCallBackReturn(List<MInstrument> list)
    {
      OnCallBackFromReturn?.Invoke(list);
      InstrumentToManage = list.FirstOrDefault();
      SetMenuVisibilities();
      XApplication.Instance.BackToPreviousScreen();
    }

    private void SetMenuVisibilities()
    {
      MiReserve.IsVisible = InstrumentToManage.CanReserve;
      MiReturn.IsVisible = InstrumentToManage.CanReturn;
    }

    public override void AssignMenuCommands(XScreen xcs)
    {
      xcs.AddMenuElement(MiReserve);
      xcs.AddMenuElement(MiReturn);
    }
  }

  /// <summary>
  /// Returns one or more instruments to a warehouse chosen from storage locations and vanstocks,
  /// then reports the server's updated instruments through OnCallBackReturn.
  /// </summary>
  public class MInstrumentReturnViewModel : XViewModel
  {
    public const string STACKMARK = "MInstrumentReturnViewModel";
    protected MMenuCommand MiReturn = new MMenuCommand(MApplication.GuiTranslate("MInstrumentReturnViewModel_Return", "Return"));
    private WarehouseSummary _selectedWarehouse;
    private String _selectedWarehouseLabel;
    public RelayCommand OpenWarehouseDialog { get; set; }
    public RelayCommand CleanWarehouse { get; set; }
    public Action<List<MInstrument>> OnCallBackReturn { get; set; }

    /// <summary>
    /// The candidate warehouses, filled once in the constructor and passed to the search dialog.
    /// </summary>
    protected List<WarehouseSummary> WList { get; set; }
    public ObservableRangeCollection<MInstrument> InstrumentsToManage { get; set; }
    public WarehouseSummary SelectedWarehouse
    {
      get
      {
        return _selectedWarehouse;
      }
      set
      {
        SetProperty(ref _selectedWarehouse, value);
        // The label is Description, a dash, then Name1. For example, Description "Main" and Name1
        // "North" give "Main-North". Clearing the selection gives an empty label.
        SelectedWarehouseLabel = SelectedWarehouse != null ? SelectedWarehouse.Description + "-" + SelectedWarehouse.Name1 : "";
      }
    }
    public String SelectedWarehouseLabel
    {
      get
      {
        return _selectedWarehouseLabel;
      }
      set
      {
        SetProperty(ref _selectedWarehouseLabel, value);
      }
    }
    public MInstrumentReturnViewModel(List<MInstrument> toMange)
    {
      this.InstrumentsToManage = new ObservableRangeCollection<MInstrument>();
      InstrumentsToManage.AddRange(toMange);
      // Only OnOnReturnPost runs as the post step. OnReturnPre runs when OnReturnBack calls it
      // because no warehouse is selected.
      MiReturn.OnEvent.OnEventBackground = OnReturnPre;
      MiReturn.OnEvent.OnEventBackground = OnReturnBack;
      MiReturn.OnEvent.OnEventPost = OnOnReturnPost;
      SelectedWarehouseLabel = "";
      OpenWarehouseDialog = new RelayCommand(OnOpenWarehouses);
      CleanWarehouse = new RelayCommand(OnCleanWarehouse);
      WList = new List<WarehouseSummary>();
      WList.AddRange(MLApplication.MLInstance.LogisticsManager.GetStorageLocations().Select(x => { return new WarehouseSummary(x); }));
      // Vanstock entries get ExternalId and a dash in front of Name1. For example, ExternalId
      // "V12" and Name1 "Van" give Name1 "V12-Van" and a label such as "Desc-V12-Van".
      WList.AddRange(MOT.Managers.VanstockCacheManager.Vanstocks.Select(vanstock => { return new WarehouseSummary { Id = vanstock.Id, Name1 = vanstock.ExternalId + "-" + vanstock.Name1, Description = vanstock.Description }; }));
      var curVanStock = MOT.Managers.VanstockManager.Instance.Vanstock.Id;
      // Preselects the entry whose Id equals the current vanstock's Id. If no entry matches, the
      // selection stays null and the label stays empty.
      SelectedWarehouse = WList.FirstOrDefault(x => x.Id == curVanStock);    }

    private void OnOpenWarehouses(object userdata)
    {
      var viewModel = new SearchWarehouseDialogViewModel(WList);
      // Choosing an entry in the dialog goes through the SelectedWarehouse setter, so the label
      // updates too.
      viewModel.OnCallBackEntrySelected = ((WarehouseSummary wa) =>
      {
        SelectedWarehouse = wa;
      });

      var page = new XDialog(MLApplication.MLInstance.XViewFatory.CreateWebViewDialogProxy("/logistics/SearchWarehouseDialogView.html", viewModel, new WebViewHandler(viewModel)), viewModel);
      XApplication.Instance.NavigateToDialog(page, viewModel);

    }

    private void OnCleanWarehouse(object userdata)
    {
      this.SelectedWarehouse = null;
    }

    /// <summary>
    /// Shows a prompt to pick a warehouse and cancels when none is selected. Otherwise it returns
    /// OK with no value.
    /// </summary>
    private EventResult OnReturnPre(MEvent ev, EventResult param)
    {
      if (SelectedWarehouse == null)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("MInstrumentReturnViewModel_MInstrumentReturnTitle", "Error"), MApplication.Translate("MInstrumentReturnViewModel_MInstrumentReturnMessage", "Please select a warehouse"), MessageType.Info);
        return EventResult.Canceled();
      }
      return EventResult.OK(null);
    }

    private EventResult OnReturnBack(MEvent ev, EventResult param)
    {
      if (SelectedWarehouse == null)
        return OnReturnPre(ev, param);
      // Every listed instrument's id is sent in one call, together with the selected warehouse's
      // Id.
      var idList = InstrumentsToManage.Select(x => { return (long?)x.InstrumentId; }).ToList();
      var resultList = MonoService.Instance.ReturnInstrument(idList, SelectedWarehouse.Id);
      // A null or empty reply is shown as a warning and cancels the event, so OnOnReturnPost gets
      // no list.
      if (resultList == null || resultList.Count == 0)
      {
        MApplication.Instance.ShowMessage(MApplication.Translate("MInstrumentReturnViewModel_MInstrumentManagementTitle", "Warning"), MApplication.Translate("MInstrumentReturnViewModel_MInstrumentManagementMessage", "Server cannot return"), MessageType.Info);
        return EventResult.Canceled();
      }
      return EventResult.OK(resultList);

    }

    /// <summary>
    /// The callback is invoked even when res is null. The shown instruments are replaced only when
    /// the server returned at least one.
    /// </summary>
    private void OnOnReturnPost(MEvent ev, EventResult param)
    {
      var res = param.ResultValue as List<MInstrument>;
      OnCallBackReturn?.Invoke(res);
      if (res != null && res.Count > 0)
      {
        InstrumentsToManage.Set(res);
        MApplication.Instance.ShowMessage(MApplication.Translate("MInstrumentReturnViewModel_MInstrumentManagementReturnedTitle", "Info"), MApplication.Translate("MInstrumentReturnViewModel_MInstrumentManagementReturnedMessage", "Instrument returned"),
                                          MessageType.Info);
      }
    }

    public override void AssignMenuCommands(XScreen xcs)
    {
      xcs.AddMenuElement(MiReturn);
    }
  }

  /// <summary>
  /// Searches instruments by a text filter and an only-mine flag, lists them, and opens a
  /// management screen for the one picked, merging back any instruments the server changes.
  /// </summary>
  public class MInstrumentsViewModel : XViewModel
  {
    public const string STACKMARK = "MInstrumentsViewModel";
    public MTask mtask { get; set; }
    public RelayCommand SearchInstruments { get; set; }
    public ObservableRangeCollection<MInstrument> InstrumentList { get; set; }
    bool _onlyMine;
    public bool OnlyMine
    {
      get
      {
        return _onlyMine;
      }
      set
      {
        SetProperty(ref _onlyMine, value);
      }
    }
    string _filter;
    public string Filter
    {
      get
      {
        return _filter;
      }
      set
      {
        SetProperty(ref _filter, value);
      }
    }

    public MInstrumentsViewModel()
    {
      SearchInstruments = new RelayCommand(OnSearchInstruments);
      Filter = "";
      InstrumentList = new ObservableRangeCollection<MInstrument>();
    }

    private void OnSearchInstruments(object userdata)
    {
      MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(OnSearchBack, OnSearchPost), null);
    }

    /// <summary>
    /// Runs in the background through Platform.ExecuteEvent. A null server list cancels, so the
    /// current InstrumentList is kept.
    /// </summary>
    protected virtual EventResult OnSearchBack(MEvent ev, EventResult param)
    {
      var list = MonoService.Instance.GetInstruments(Filter, OnlyMine);
      if (list == null)
        return EventResult.Canceled();
      return EventResult.OK(list);
    }

    private void OnSearchPost(MEvent ev, EventResult param)
    {
      var list = param.ResultValue as List<MInstrument>;
      if (list == null)
        return;

      this.InstrumentList.Set(list);
    }
    /// <summary>
    /// Looks the id up only among the instruments already listed. An unknown id does nothing.
    /// </summary>
    public void SelectInstrument(int Id)
    {
      var instr = InstrumentList.FirstOrDefault(t => t.InstrumentId == Id);
      if (instr == null)
      {
        return;
      }
      // Calls BackToPreviousMarker with this screen's marker before pushing the management screen,
      // which is tagged with MInstrumentManagementViewModel.STACKMARK.
      XApplication.Instance.BackToPreviousMarker(STACKMARK, false, null, true);
      var viewModel = new MInstrumentManagementViewModel(instr);
      viewModel.OnCallBackReserve = ManageCallBackResult;
      // Reserve and return results both go through ManageCallBackResult, so either one refreshes
      // this list.
      viewModel.OnCallBackFromReturn = ManageCallBackResult;
      var child2 = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/InstrumentManagement.html", viewModel, null, MInstrumentManagementViewModel.STACKMARK);
      XApplication.Instance.NavigateTo(child2, NavigationType.Back);
    }

    /// <summary>
    /// Keeps the listed instruments whose ids are not in the returned list, then appends the
    /// returned ones, so updated entries move to the end. For example, listed 1, 2, 3 with 2
    /// returned gives 1, 3, 2, where 2 is the server's new copy. A null or empty list leaves
    /// InstrumentList unchanged.
    /// </summary>
    protected void ManageCallBackResult(List<MInstrument> list)
    {
      if (list == null || list.Count == 0)
        return;
      var idList = list.Select(x => { return x.InstrumentId; }).ToList();

      var removed = InstrumentList.Where(i => !idList.Contains(i.InstrumentId)).ToList();
      removed.AddRange(list);
      InstrumentList.Set(removed);
    }

    public override void AssignMenuCommands(XScreen xcs)
    {

    }
  }

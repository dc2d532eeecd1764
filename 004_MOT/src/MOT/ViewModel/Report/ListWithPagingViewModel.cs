/*
 * Base view model for a list shown one page at a time, where subclasses load the rows by
 * overriding RefreshList. Setting the filter, the page commands and the constructor all call
 * RefreshList with the current filter and ordering, and the page commands also pass the page
 * index. CurrentPage is the shared state that drives the derived NextVisible, PrevVisible and
 * PagingLabel, while RowCount sets how many pages exist.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using System.Collections.Generic;
using System;
using Jint.Native.RegExp;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Model;

namespace MOT.ViewModel.Report {
  [BaseVMTypeScriptImports(new[] { "MOT/ViewModel/ListWithPagingViewModel" })]
  public class ListWithPagingViewModel<T> : XViewModel {
    public delegate void NotifyListItemSelected(T listItem);
    public NotifyListItemSelected OnListItemSelected { get; protected set; }
    public delegate void NotifySearchFilterUpdated(string filter, string ordering = null, int? page = null);
    private ObservableRangeCollection<T> _list; public ObservableRangeCollection<T> List { get { return _list; } set { SetProperty(ref _list, value); } }

    //SearchFilter
    private string _searchFilter = "";

    // A new filter always jumps back to the first page before refreshing, since the old page index
    // may not exist in the new result; this refresh passes no page.
    public virtual string SearchFilter {
      get {
        return _searchFilter;
      }
      set {
        SetProperty(ref _searchFilter, value);
        CurrentPage = 0;
        Logger.info($"ListWithPagingViewModel: Filter Changed: {_searchFilter} Page: {CurrentPage}");
        RefreshList(SearchFilter, orderingExp);
      }
    }

    protected string orderingExp { get; private set; }

    //Paging
    public int PAGE_SIZE = 50;
    public RelayCommand PrevPageClick { get; private set; }
    public RelayCommand NextPageClick { get; private set; }
    protected MMenuCommand MiReset = new MMenuCommand(MApplication.GuiTranslate("Reset", "Reset"));

    public int RowCount { get; set; }

    // Zero-based; the setter re-raises the properties computed from it.
    private int _CurrentPage; public int CurrentPage {
      get {
        return _CurrentPage;
      }
      set {
        SetProperty(ref _CurrentPage, value);
        OnPropertyChanged(nameof(NextVisible));
        OnPropertyChanged(nameof(PrevVisible));
        OnPropertyChanged(nameof(PagingLabel));
      }
    }

    // With RowCount 120 and CurrentPage 1 this reads ' Pag. 2 of 3' in the untranslated text.
    public string PagingLabel {
      get {
        return MApplication.Translate("ListViewWithPaging_PaginatorPag.", " Pag. ") + (CurrentPage + 1) + MApplication.Translate("ListViewWithPaging_PaginatorOf", " of ") + GetPagNumber();
      }
    }

    // With autoRefresh, RefreshList runs here, so a subclass override executes before the subclass
    // constructor body and cannot rely on state that body sets.
    public ListWithPagingViewModel(ObservableRangeCollection<T> list, NotifyListItemSelected onListItemSelected, NotifySearchFilterUpdated onSearchFilterUpdated = null, bool autoRefresh=true) {
      // commands
      PrevPageClick = new RelayCommand(PrevPageFun);
      NextPageClick = new RelayCommand(NextPageFun);
      List = list ?? new ObservableRangeCollection<T>();
      if (autoRefresh) {
        RefreshList(SearchFilter, orderingExp);
      }

      MiReset.OnEvent.OnEventPre = OnResetBtn;
    }

    // RowCount raises no change notification, so RefreshBinding re-raises the page-derived
    // properties after it is reset.
    protected virtual EventResult OnResetBtn(MEvent ev) {
      List.Clear();
      CurrentPage = 0;
      RowCount = 0;
      RefreshBinding();
      return EventResult.Canceled();
    }

    // When no OnListItemSelected is set, the call is skipped, including the index lookup.
    public void SelectListItem(int index) {
      OnListItemSelected?.Invoke(List[index]);
    }

    public bool PrevVisible {
      get {
        return CurrentPage > 0;
      }
    }

    public bool NextVisible {
      get {
        return CurrentPage < GetPagNumber() - 1;
      }
    }

    // Fewer rows than PAGE_SIZE, zero included, still count as one page; otherwise the count
    // rounds up, e.g. 120 rows at 50 per page give 3.
    public int GetPagNumber() {
      if(RowCount < PAGE_SIZE) {
        return 1;
      }

      return (int)Math.Ceiling(RowCount / (float)PAGE_SIZE);
    }

    // Does nothing on the last page, matching NextVisible.
    public void NextPageFun(object userData) {
      if(CurrentPage >= GetPagNumber() - 1) {
        return;
      }

      CurrentPage++;
      OnPropertyChanged(nameof(CurrentPage));
      Logger.info($"ListWithPagingViewModel: NextPage: {CurrentPage}");
      RefreshList(SearchFilter, orderingExp, CurrentPage);

    }

    public void PrevPageFun(object userData) {
      if(CurrentPage <= 0) {
        return;
      }

      CurrentPage--;
      Logger.info($"ListWithPagingViewModel: PrevPage: {CurrentPage}");
      RefreshList(SearchFilter, orderingExp, CurrentPage);

    }

    // Empty here; subclasses load the rows for the filter, ordering and page into List.
    protected virtual void RefreshList(string filter, string ordering = null, int? page = null, string idScrollTo = null) {
    }

    protected void RefreshBinding() {
      OnPropertyChanged(nameof(CurrentPage));
      OnPropertyChanged(nameof(PagingLabel));
      OnPropertyChanged(nameof(NextVisible));
      OnPropertyChanged(nameof(PrevVisible));
    }

    public override void AssignMenuCommands(XScreen xcs) {
      xcs.AddMenuElement(MiReset);
    }
  }
}

using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Query.Types;
using MOT.Sql.gantt;

namespace MOT.ViewModel.Gantt
{
    /// <summary>
    /// Resource planning (Gantt) screen: the date filter and the divisions the chart is limited to.
    /// The chart itself is drawn by the page script; the division choice opens the search list page.
    /// </summary>
    public class GanttViewModel : XViewModel
    {
        public const string WebViewName = "/resource/Gantt.html";
        public const string WebViewSearchListName = "/resource/GanttSearchList.html";

        private DateTime? _filterFrom;
        private DateTime? _filterTo;
        private List<QrGanttDivision> _divisions = new List<QrGanttDivision>();
        private List<int> _selectedDivisionIds = new List<int>();

        public DateTime? FilterFrom { get => _filterFrom; set => SetProperty(ref _filterFrom, value); }
        public DateTime? FilterTo { get => _filterTo; set => SetProperty(ref _filterTo, value); }

        public List<QrGanttDivision> Divisions { get => _divisions; set { SetProperty(ref _divisions, value); OnPropertyChanged(nameof(DivisionsCounter)); } }
        public int DivisionsCounter => Divisions?.Count ?? 0;

        public List<int> SelectedDivisionIds
        {
            get => _selectedDivisionIds;
            set
            {
                SetProperty(ref _selectedDivisionIds, value ?? new List<int>());
                OnPropertyChanged(nameof(SelectedDivisionsCounter));
                OnPropertyChanged(nameof(IsSelectAllDivisionsVisible));
            }
        }

        public int SelectedDivisionsCounter => SelectedDivisionIds.Count;

        /// <summary>"Select all" is offered while not every division is selected.</summary>
        public bool IsSelectAllDivisionsVisible => SelectedDivisionsCounter < DivisionsCounter;

        public MMenuCommand ConfirmFilterCommand { get; }
        public MMenuCommand ResetDivisionCommand { get; }
        public MMenuCommand SetDivisionCommand { get; }

        public GanttViewModel()
        {
            ConfirmFilterCommand = new MMenuCommand(MApplication.GuiTranslate("SearchCalendars_ConfirmFilterCommand", "Search"), null, (ev, pre) =>
            {
                LoadResources();
                return EventResult.OK(null);
            }, null);
            ResetDivisionCommand = new MMenuCommand(MApplication.GuiTranslate("Gantt_ResetDivisions", "Reset"), ev =>
            {
                SelectedDivisionIds = new List<int>();
                return EventResult.OK(null);
            }, null, null);
            SetDivisionCommand = new MMenuCommand(MApplication.GuiTranslate("Gantt_Divisions", "Divisions"), ev =>
            {
                XApplication.Instance.NavigateTo(MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(WebViewSearchListName, this), NavigationType.Back);
                return EventResult.OK(null);
            }, null, null);
        }

        /// <summary>
        /// Sets the first filter: today, and the divisions, which the server lists in the background.
        /// </summary>
        public virtual void LoadFilterDataInit()
        {
            FilterFrom = DateTime.Today;
            FilterTo = DateTime.Today;
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                (ev, pre) => EventResult.OK(QrGanttDivision.GetListSynchrounous<QrGanttDivision>().ToList()),
                (ev, back) => Divisions = back.ResultValue as List<QrGanttDivision> ?? Divisions), null);
        }

        /// <summary>The resources of the chosen divisions within the filter's days, for the chart.</summary>
        public List<QrGanttResource> Resources { get; protected set; } = new List<QrGanttResource>();

        protected virtual void LoadResources()
        {
            DateTime from = FilterFrom ?? DateTime.Today;
            DateTime to = (FilterTo ?? from).Date.AddDays(1);
            Resources = QrGanttResource.GetListSynchrounous<QrGanttResource>(from.Date, to, new T_INTARRAY { Data = SelectedDivisionIds.ToArray() }).ToList();
            OnPropertyChanged(nameof(Resources));
        }

        private bool _showGrid = true;

        /// <summary>Whether the chart shows its grid (the resource columns beside the bars).</summary>
        public bool ShowGrid { get => _showGrid; set => SetProperty(ref _showGrid, value); }

        /// <summary>Called by the page's layers button: shows or hides the chart's grid.</summary>
        public void toggleGrid()
        {
            ShowGrid = !ShowGrid;
        }

        /// <summary>Called by the search list page for a checked or unchecked division.</summary>
        public void SetDivision(int divisionId)
        {
            var ids = new List<int>(SelectedDivisionIds);
            if (!ids.Remove(divisionId))
                ids.Add(divisionId);
            SelectedDivisionIds = ids;
        }

        /// <summary>Called by the search list page's "Select all" box.</summary>
        public void SetAllSearchedDivisions(bool select)
        {
            SelectedDivisionIds = select ? Divisions.Select(x => x.DivisionId).ToList() : new List<int>();
        }
    }
}

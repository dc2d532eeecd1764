using MOT.Communication.Datatypes.Task;
using MOT.Sql.task;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using System.Linq;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using MOT.Synchronization;


namespace MOT.ViewModel.Task
{
    public class MLAddOnPositionViewModel : XViewModel
    {
	    protected MTask task;
        
        /// <summary>
        /// Starts empty and is filled once the position type query finishes in the background.
        /// </summary>
        public ObservableRangeCollection< QrAddOnPositions > AddOnPositions { get; private set; }

	    private QrAddOnPositions _Selected;
	    public QrAddOnPositions Selected
	    {
		    get { return _Selected; }
		    set
		    {
				// Picking the position type with the same Id again is ignored, so Duration and
				// PosText the user typed are kept.
				if (Selected != null && value != null && Selected.Id == value.Id)
				{
					return;
				}

			    _Selected = value;
				// Selected already holds the new value here, so clearing it gives a Duration of 0.
				// Any real choice takes that type's default Duration.
				Duration = Selected == null ? 0 : value.Duration;
				// The position text is cleared whenever a different type is picked.
				PosText = "";
		    }
	    }

	    private string _PosText;
	    public string PosText
	    {
		    get { return _PosText; }
		    set
		    {
				SetProperty(ref _PosText, value);
		    }
	    }


	    private int _Duration;
		public int Duration
		{
			get { return _Duration; }
			set
			{
				SetProperty(ref _Duration, value);
			}
		}


        protected MMenuCommand MiAdd = new MMenuCommand(EvviRel.AppBase.MApplication.GuiTranslate("Addon.Add", "Add"), null);

        public MLAddOnPositionViewModel(MTask t)
        {
            AddOnPositions = new ObservableRangeCollection<QrAddOnPositions>();
			
            task = t;

            // Adding runs as a pre-event handler, so the service call and navigation in OnAdd
            // happen on the calling thread.
            MiAdd.OnEvent.OnEventPre = OnAdd;
			// Starts loading the position types at construction. The list is empty until
			// OnGetPositionTypesPost has run.
			EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(OnGetPositionTypesBack, OnGetPositionTypesPost));
		}


		private EventResult OnGetPositionTypesBack(MEvent ev, EventResult param)
		{
			// Runs in the background. It queries the add-on position types for this task's
			// TaskType.Id with every other filter left null.
			return EventResult.OK(QrAddOnPositions.GetListSynchrounous<QrAddOnPositions>(task.TaskType.Id, null, null, null, null, false));
		}


		private void OnGetPositionTypesPost(MEvent ev, EventResult res)
		{
			// Replaces the list contents with the query result.
			AddOnPositions.Set(res.ResultValue as ch.evvirel.mlogistics.core.QueryList<QrAddOnPositions>);
			

			if (AddOnPositions.Any())
			{
				// The first type is picked by default, so OnAdd has a selection right away when
				// any type exists.
				Selected = AddOnPositions[0];
			}
		}


		public void SelectPositionTypeById(int id)
		{
			// An unknown id gives null, which clears the selection and sets Duration to 0.
			this.Selected = AddOnPositions.FirstOrDefault(x => x.Id == id);
		}


		public override void AssignMenuCommands(XScreen xcs)
	    {
			xcs.AddMenuElement(MiAdd);
	    }

        public virtual EventResult OnAdd(MEvent ev)
        {
			// With no selection, nothing is sent and the screen stays open.
			if (Selected == null)
			{
				return null;
			}
			MLApplication.MLInstance.MonoService.AddPositionToTask(task.Id, Selected.Id, Duration, PosText);
			// Forces a sync right away so the added position reaches the local data without
			// waiting for the next scheduled sync.
			MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNowAsync();

			XApplication.Instance.BackToPreviousScreen();
			return null;
        }

    }
}

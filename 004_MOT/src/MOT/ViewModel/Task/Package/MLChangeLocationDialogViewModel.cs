/*
 * Lets the user pick one location from a supplied list and hands the pick to a callback.
 * Construction copies the list, preselects an entry by name and sets a static flag that disposal
 * clears again. Ok runs in three stages. The pre-step refuses an empty selection with an info
 * message, the background step passes the selection to OnCallBackEntrySelected, and the post step
 * closes the dialog. Cancel closes the dialog in its pre-step. LocationInfo copies name and label
 * from the position assigned to it, and InfoMotObject pairs a task id with a text.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Task;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Task.Package
{
    public class MLChangeLocationDialogViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        public readonly MMenuCommand _miOk = new MMenuCommand(MApplication.GuiTranslate("Ok"));

        public readonly MMenuCommand _miCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel"));

        protected LocationInfo SelectedEntry;

        /// <summary>
        /// Callback that gets invoked with the selected location entry.
        /// </summary>
        public System.Action<LocationInfo> OnCallBackEntrySelected { get; set; }

        public ObservableRangeCollection<LocationInfo> Locations { get; }


        /// <summary>
        /// Indicates whether the dialog is currently open or not.
        /// </summary>
        public static bool DialogOpen { get; private set; }

        /// <summary>
        /// Handlers are wired before the preselection; a locationName with no match leaves
        /// SelectedEntry null, so Ok asks the user to choose first.
        /// </summary>
        public MLChangeLocationDialogViewModel(IEnumerable<LocationInfo> list,string locationName)
        {
            _miCancel.OnEvent.OnEventPre = OnCancelPre;
            _miOk.OnEvent.OnEventPre = OnOkPre;
            _miOk.OnEvent.OnEventBackground = OnOkBack;
            _miOk.OnEvent.OnEventPost = OnOkPost;

            Locations = new ObservableRangeCollection<LocationInfo>(list);            

            SetSelectedEntry(locationName);

            DialogOpen = true;
        }

        private EventResult OnOkPre(MEvent ev)
        {
            if (SelectedEntry == null)
            {
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Info"),
                    MApplication.Translate("MLChangeLocationDialogViewModel", "Please select a Location"),
                    MessageType.Info);

                // Returning Canceled from the pre-step keeps the callback and the close from
                // running, so the dialog stays open for a choice.
                return EventResult.Canceled();
            }

            return EventResult.OK(null);
        }

        private EventResult OnOkBack(MEvent ev, EventResult param)
        {
            // SelectedEntry was checked non-null in OnOkPre; with no callback assigned, Ok only
            // closes the dialog.
            OnCallBackEntrySelected?.Invoke(SelectedEntry);
            return EventResult.OK(null);
        }

        private void OnOkPost(MEvent ev, EventResult param)
        {
            XApplication.Instance.CloseDialog(this);
        }

        public void SetSelectedEntry(string locationName)
        {
            // Matches by exact name and takes the first hit, so duplicate names always select the
            // earliest one; the entry's own name is compared, so a null Location is allowed.
            SelectedEntry = Locations.FirstOrDefault(x => x.LocationName == locationName);
        }

        #region IXDialogMenuCommandProvider interface

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(_miOk);
            xcs.AddMenuElement(_miCancel);
        }
        private EventResult OnCancelPre(MEvent ev)
        {            
            XApplication.Instance.CloseDialog(this);
            return null;            
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            DialogOpen = false;
            base.Dispose(disposing);
        }
    }
    public class LocationInfo
    {
        private MTaskPosExecution _Location;

        public bool Completed { get; set; }

        public MTaskPosExecution Location
        {
            get
            {
                return _Location;
            }
            set
            {
                _Location = value;
                // A null position sets LocationName to "" but leaves LocationLabel at whatever it
                // held before.
                if (value != null)
                {
                    LocationName = value.LocationName;
                    LocationLabel = value.LocationLabel;
                }
                else
                {
                    LocationName = "";
                }
            }
        }

        public string LocationName { get; set; }
        public string LocationLabel { get; set; }
    }

    public class InfoMotObject
    {
        public int TaskId { get; set; }
        public string InfoMot { get; set; }
    }
}

/*
 * Lists returned-material entries for a window of NumberOfDay days ending at _initialDate, lets
 * the user page that window back or forward, and prints one entry after confirmation. The
 * constructor sets _initialDate to now and loads at once. Each page command shifts the date,
 * reloads, and then raises a change for TitleInterval so the header matches the new window.
 * Loading calls the server synchronously and replaces the list only when a response arrives.
 * Printing hands the chosen entry to an async document handler.
 */
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Managers;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.Communication.Datatypes.Warehousing;
using EvveTra.Sql.SE;
using LordaTia.Model;
using LordaTia.ViewModel.Task;

namespace LordaTia.ViewModel.CustomFeatures.ReturnedMaterial
{
    public class LordaTiaReturnedMaterialListViewModel : XViewModel
    {
        /// <summary>
        /// The window runs from NumberOfDay days before _initialDate up to _initialDate itself:
        /// with _initialDate on the 25th and NumberOfDay at 10, the title reads from the 15th to
        /// the 25th. The setter does nothing, so the change notice comes only from the page
        /// commands.
        /// </summary>
        public string TitleInterval
        {
            get { 
                object[] lDates = new object[2] {_initialDate.AddDays(-NumberOfDay).ToString("dd.MM.yyyy"), _initialDate.ToString("dd.MM.yyyy") };
                return MApplication.Translate("LordaTiaReturnedMaterialListViewModel_Title", "Material list from {0} to {1}", lDates); }
            private set { }
        }

        private DateTime _initialDate;

        private ObservableRangeCollection<MWCRerutnMaterialEntry> _listOfEntries;
        public ObservableRangeCollection<MWCRerutnMaterialEntry> ListOfEntries
        {
            get => _listOfEntries;

            set
            {
                SetProperty(ref _listOfEntries, value);
            }
        }

        public RelayCommand NextWeekCommand { get; private set; }
        public RelayCommand PrevWeekCommand { get; private set; }

        public LordaTiaReturnedMaterialListViewModel()
        {
            NextWeekCommand = new RelayCommand(OnNextWeekCommand);
            PrevWeekCommand = new RelayCommand(OnPrevWeekCommand);

            NextWeekCommand.IsEnabled = true;
            PrevWeekCommand.IsEnabled = true;

            ListOfEntries = new ObservableRangeCollection<MWCRerutnMaterialEntry>();
            _initialDate = DateTime.Now;
            LoadData();
        }

        /// <summary>
        /// Static, so every instance shares one step size, and it sets both the page step and the
        /// start of the title's window.
        /// </summary>
        private static long NumberOfDay = 10;

        private void LoadData()
        {
            MWCReturnMaterialResponse mWCReturnMaterialResponse = null;
            try
            {
                MWCReturnMaterialRequest request = new MWCReturnMaterialRequest() { Action = 10, InitialDate = _initialDate }; 
                // The call blocks the calling thread until the server answers or throws.
                mWCReturnMaterialResponse = MonoServiceEvveTra.EvveTraInstance.RetrieveReturnedMaterialList(request);
            }
            catch (Exception e)
            {
                // On failure the error is logged and shown, the response stays null, and the list
                // keeps its earlier entries.
                Logger.error(e);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error", Array.Empty<object>()), MApplication.Translate("EvveTraReturnedMaterialListViewModel_ErrorOnGettingList", "Error in comminucation to server.", Array.Empty<object>()));
            }
            if (mWCReturnMaterialResponse != null)
            {
              
                // The list is cleared and refilled in place rather than replaced, so views bound
                // to ListOfEntries keep the same collection.
                ListOfEntries.Clear();
                ListOfEntries.AddRange(mWCReturnMaterialResponse.ResultList);
            }
        }


        public override void AssignMenuCommands(XScreen xcs)
        {
        }

        private void OnPrevWeekCommand(object userdata)
        {
            // Stepping back 10 days from the 25th gives the 15th, so after the reload the title
            // reads from the 5th to the 15th.
            _initialDate = _initialDate.AddDays(-NumberOfDay);
            LoadData();
            // Raised after LoadData, so the header changes once the new window has been queried.
            OnPropertyChanged("TitleInterval");
        }

        private void OnNextWeekCommand(object userdata)
        {
            // The date moves even when the load after it fails, and the title then names the new
            // window.
            _initialDate = _initialDate.AddDays(NumberOfDay);
            LoadData();
            OnPropertyChanged("TitleInterval");
        }

        public async void PrintEntry(int returnEntryId)
        {
            // The entry is looked up by id in the loaded list before the user is asked.
            MWCRerutnMaterialEntry ent = ListOfEntries.FirstOrDefault(e => e.ReturnEntryId == returnEntryId);

            if (await MApplication.Instance.ShowMessageAsync(new MessageButton[2]
                {MessageButton.mbOk, MessageButton.mbCancel }, MApplication.Translate("Confirm", "Confirm", Array.Empty<object>()), MApplication.Translate("LordaTiaReturnedMaterialListViewModel_ProceedWithPrint", "Do you really want to proceed printing?", Array.Empty<object>())) == MessageResult.cmrPositive)
            {
                try
                {
                    MWCReturnMaterialRequest lRequest = new MWCReturnMaterialRequest() { Action = 20, ReturningId = ent.ReturnEntryId, MaterialId = -1, TaskId = -1 };
                    // The request carries only the entry's ReturnEntryId, and the entry itself
                    // goes to the handler. Exceptions thrown by this call are logged, with no
                    // message to the user.
                    MonoServiceEvveTra.EvveTraInstance.GetReturnedMaterialDocument<LordaTiaGetReturnedMaterialDocumentAsyncHandler>(new LordaTiaGetReturnedMaterialDocumentAsyncHandler(ent), lRequest);
                }
                catch (Exception ex)
                {
                    Logger.error(ex);
                }
                finally
                {
                    MApplication.Instance.Platform.HideActivityScreen();
                }
            }
        }
    }
}

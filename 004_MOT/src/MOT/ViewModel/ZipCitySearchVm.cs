/*
 * Drives a zip code and city search dialog. SearchCommand fills List from ZipCityManager using
 * Filter. SelectedEntry passes the chosen entry to the callback given at construction and closes
 * the dialog, and the Cancel menu entry closes the dialog without calling the callback.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Managers;
using System;
using System.Linq;
using static MOT.ZipCityStorage;

namespace MOT.ViewModel
{
    public class ZipCitySearchVm : XViewModel, IXDialogMenuCommandProvider
    {
        public const string WebView = @"/task/ZipCitySearch.html";
        private Action<ZipCityEntity> _onSelected { get; }
        private readonly MMenuCommand MiCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel"));
        public RelayCommand SearchCommand { get; }
        public ObservableRangeCollection<ZipCityEntity> List { get; set; }
        public string Filter { get; set; } = "";
        public string LastResearch { get; set; }

        public ZipCitySearchVm(Action<ZipCityEntity> onSelected)
        {
            _onSelected = onSelected;
            List = new ObservableRangeCollection<ZipCityEntity>();
            SearchCommand = new RelayCommand(OnSearch);
            MiCancel.OnEvent.OnEventPre = (e) =>
            {
                XApplication.Instance.CloseDialog(this);
                return null;
            };
        }

        protected virtual void OnSearch(Object userData)
        {
            // Replaces the list contents with the results. LastResearch keeps the filter those
            // results came from and is announced explicitly, because its auto property raises no
            // change.
            List.Set(ZipCityManager.Instance.Searching(Filter));
            LastResearch = Filter;
            OnPropertyChanged(nameof(LastResearch));
        }

        public void SelectedEntry(int id)
        {
            var zc = List.FirstOrDefault(it => it.Id == id);
            // An id that is not in the current results is logged, and the dialog stays open.
            if (zc == null)
            {
                Logger.error($"{this}.SelectedEntry: zc with Id:'{id}' not found! (Filter:'{Filter}'");
                return;
            }
            Logger.info($"{this}.SelectedEntry: Selected zipCity with Id:{id} , ZipCode: {zc?.ZipCode} , City: {zc?.City}");
            _onSelected?.Invoke(zc);
            XApplication.Instance.CloseDialog(this);
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(MiCancel);
        }
    }
}

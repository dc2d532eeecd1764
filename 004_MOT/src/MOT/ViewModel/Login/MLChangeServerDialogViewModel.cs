/*
 * Backs the address selection dialog by filling an observable collection from the given addresses.
 * It closes the dialog either when an entry is picked, after passing that entry to the optional
 * callback, or when Cancel is chosen.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Gui;

using EvviRel.AppBase.X;
using EvviRel.AppBase.UIXView.KOBinding;

using System.Linq;

namespace MOT.ViewModel.Login
{
    public class MLChangeServerDialogViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        public Action<ServerAddress> OnCallBackEntrySelected { get; set; }
        public ObservableRangeCollection<ServerAddress> Address { get; private set; }

        private ServerAddress _selectedEntry { get; set; }

        MMenuCommand MiCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"));

        public MLChangeServerDialogViewModel(System.Collections.Generic.IEnumerable<ServerAddress> list)
        {
            this.Address = new ObservableRangeCollection<ServerAddress>();
            this.Address.Set(list);
            this.MiCancel.OnEvent.OnEventPre = OnCancelPre;
        }

        /// <summary>
        /// Finds the first entry whose Address equals selAddr, so if nothing matches, the callback
        /// receives null; the dialog closes in either case.
        /// </summary>
        public void SelectedEntry(string selAddr)
        {
            _selectedEntry = Address.FirstOrDefault(x => x.Address == selAddr);

            if (OnCallBackEntrySelected != null)
            {
                OnCallBackEntrySelected(_selectedEntry);
            }
            XApplication.Instance.CloseDialog(this, false);
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(MiCancel);
        }

        /// <summary>
        /// Pre-event handler for Cancel: closes the dialog without calling the callback and returns
        /// null as its event result.
        /// </summary>
        EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.CloseDialog(this, false);
            return null;
        }
    } //end class MLChangeServerDialogViewModel
} //end namespace MOT.ViewModel.Login

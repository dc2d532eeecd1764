/*
 * Loads a list of links once, when the view model is built, from the service instance's
 * GetLinkList call, and exposes them as an observable collection for binding. OpenLinkCommand
 * passes a chosen URL to the platform's browser.
 */
using EvviRel.AppBase.X;
using MOT.Storage;
using MOT.Storage.OM;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvveTra.Communication.Datatypes;

namespace LordaTia.ViewModel.CustomFeatures
{
    public class LordaTiaLinkListViewModel : XViewModel
    {
        private ObservableRangeCollection<MWCLinkListElement> _listLinks;
        public ObservableRangeCollection<MWCLinkListElement> ListLinks
        {
            get => _listLinks;
            set
            {
                SetProperty(ref _listLinks, value);
            }
        }

        public LordaTiaLinkListViewModel()
        {
            MWCLinkListResponse resultLink = EvveTra.Communication.MonoServiceEvveTra.EvveTraInstance.GetLinkList();
            // A null response or an empty ListEntries both end in an empty collection, so
            // ListLinks starts non-null even when the service returns nothing.
            if (resultLink != null && resultLink.ListEntries.Count > 0)
            {
                _listLinks = new ObservableRangeCollection<MWCLinkListElement>(resultLink.ListEntries);
            } else
            {
                _listLinks = new ObservableRangeCollection<MWCLinkListElement>();
            }
        }

        public void OpenLinkCommand(string url)
        {
            MApplication.Instance.Platform.OpenUrlInBrowser(url);
        }
    }
}

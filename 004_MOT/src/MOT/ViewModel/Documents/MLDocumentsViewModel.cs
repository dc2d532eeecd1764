/*
 * Shows the stored documents on a web-view page and opens one when it is picked. `Init` pushes the
 * page and starts `LoadDocuments`, which fills the private full list `ItemsSource` in a platform
 * event. `filter` then copies the matching subset into the bound `Documents` collection.
 * `OpenFile` looks the document up in the full list. It then opens a URL in the browser or calls
 * `ShowAttachment`, which opens a cached temp copy or, after the user confirms, loads the body
 * remotely first.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Utils;
using MOT.Helpers;
using MOT.Sql.QrDocuments.sql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Documents
{
    public class MLDocumentsViewModel : XViewModel
    {
        public const string STACKMARK = "DOCUMENTS";

        public ObservableRangeCollection<QrDocuments> Documents
        {
            get => _documents;
            // Replacing the collection object raises a change notification; the normal path
            // instead refills the existing instance through `Set` in `filter`.
            set => SetProperty(ref _documents, value);
        }

        public bool Loading
        {
            get => _loading;
            set => SetProperty(ref _loading, value);
        }

        public bool DataAvailable
        {
            get => _dataAvailable;
            set => SetProperty(ref _dataAvailable, value);
        }

        private string _filter;
        public string Filter
        {
            get => _filter;
            set
            {
                // The value must be stored before `filter()` runs, because `filter` reads
                // `_filter` rather than the new value.
                SetProperty(ref _filter, value);
                filter();
            }
        }

        /// <summary>
        /// Rebuilds `Documents` from `ItemsSource` with a case-insensitive substring match on
        /// category, name, description or file name; null or empty fields never match. For example,
        /// "pdf" matches a `Filename` of "Manual.PDF".
        /// </summary>
        private void filter()
        {
            var filter = _filter?.ToLowerInvariant();
            // A null filter shows the whole list unchanged.
            if (filter == null)
            {
                Documents.Set(ItemsSource);
                return;
            }
            var dat = ItemsSource.FindAll(d =>
                                                (!d.Category.IsNullOrEmpty() && d.Category.ToLowerInvariant().IndexOf(filter) >= 0) ||
                                                (!d.Name.IsNullOrEmpty() && d.Name.ToLowerInvariant().IndexOf(filter) >= 0) ||
                                                (!d.Description.IsNullOrEmpty() && d.Description.ToLowerInvariant().IndexOf(filter) >= 0) ||
                                                (!d.Filename.IsNullOrEmpty() && d.Filename.ToLowerInvariant().IndexOf(filter) >= 0)
                                                );
            Documents.Set(dat);
        }

        /// <summary>
        /// The bound view of the data; it only ever holds entries taken from `ItemsSource`.
        /// </summary>
        private ObservableRangeCollection<QrDocuments> _documents = new ObservableRangeCollection<QrDocuments>();
        /// <summary>
        /// Full, unfiltered result of the last load; both the filter and `OpenFile` search this
        /// list, so a document hidden by the filter can still be opened by id.
        /// </summary>
        private List<QrDocuments> ItemsSource = new List<QrDocuments>();
        /// <summary>
        /// Both flags start true, so the page begins in the loading state until the first load
        /// finishes.
        /// </summary>
        private bool _loading = true;
        private bool _dataAvailable = true;

        public MLDocumentsViewModel() : base()
        {

        }

        public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen xcs)
        {
            
        }

        public void Init()
        {
            // The screen gets this view model and `STACKMARK` as its stack marker; the load starts
            // after navigation, so the page shows while data is being fetched.
            var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/Documents/Documents.html", this, null, STACKMARK);
            XApplication.Instance.NavigateTo(scr, NavigationType.Back);
            LoadDocuments();
        }

        private void LoadDocuments()
        {
            Loading = true;
            // The handler runs through the platform event mechanism; `Loading` is set before it so
            // the page shows progress at once.
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(null, (ev, param) =>
            {
                ItemsSource.Clear();
                List<QrDocuments> ld = null;
                // `DataAvailable` stays false when the query throws (the exception is discarded
                // and `ld` stays null) or returns no rows.
                DataAvailable = false;
                try
                {
                    ld = ExecuteQuery();
                }
                catch { }
                if (ld != null && ld.Any())
                {
                    ItemsSource.AddRange(ld);
                    DataAvailable = true;
                }
                // Re-applies the current filter text to the fresh data, so a search typed during
                // loading still takes effect.
                filter();
                Loading = false;
                return EventResult.OK(null);
            }));

        }


        /// <summary>
        /// Executes the static query for all documents, use this is inside the ExecuteEvent as long as
        /// the platform supports sqlite async
        /// </summary>

        protected virtual List<QrDocuments> ExecuteQuery()
            => QrDocuments.GetListSynchrounous<QrDocuments>().ToList();

        /// <summary>
        /// Opens a new Document when clicked at the icon
        /// </summary>
        /// <param name="documentId"> the id of the document to open </param>
        public void OpenFile(int documentId)
        {
            // An id not present in the loaded list does nothing.
            var ds = ItemsSource.FirstOrDefault(m => m.DocumentId == documentId);
            if (ds == null) return;
            // `IsUrl` equal to 0 marks a stored attachment; any other value treats `Filename` as a
            // link for the browser.
            if (ds.IsUrl == 0)
            {
                ShowAttachment(ds);
            }
            else MApplication.Instance.Platform.OpenUrlInBrowser(ds.Filename);
        }
        /// <summary>
        /// Hands both the temp path and the bytes to the platform file service, which does the
        /// opening.
        /// </summary>
        private void OpenDocument(byte[] documentBody, string tempFilename)
        {
            MApplication.Instance.Platform.FileSystemService.OpenFile(tempFilename, documentBody);
        }
        /// <summary>
        /// The temp path comes from the document id and file name, so a body fetched once can be
        /// found again here by the same key.
        /// </summary>
        public async void ShowAttachment(QrDocuments d)
        {
            // temporary filename of the document
            var tempFilename = MApplication.Instance.Platform.FileSystemService.buildtempFilename(0, 0, d.DocumentId, d.Filename);
            // read documents body from file
            byte[] body = MApplication.Instance.Platform.FileSystemService.ReadTmpFile(tempFilename);
            // A cached body opens without asking the user; only a `CommunicationException` from
            // opening is turned into a warning message.
            if (body != null)
            {
                try
                {
                    OpenDocument(body, tempFilename);
                }
                catch (CommunicationException e)
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Warn);
                }
            }
            else
            { // if document is not buffered in the temp directory, load it from remote
                // Fetching remotely needs the user's explicit Yes; any other answer leaves without
                // opening anything.
                if (MessageResult.cmrPositive == await MApplication.Instance.ShowMessageAsync(new MessageButton[] { MessageButton.mbNo, MessageButton.mbYes }, MApplication.Translate("Confirm", "Confirm"), MApplication.Translate("MLDocumentsViewModel_ConfirmDocumentOpen", "Open document?")))
                {
                    try
                    {
                        var csh = MApplication.Instance.Platform.ShowActivityScreen(true);
                        // The activity screen handle is passed to the loader; a failure is only
                        // logged, leaving `body` null.
                        body = AttachmentHelper.Instance.LoadRemoteAttachment(d.DocumentId, d.Cid, d.DOCHID, csh);
                    }
                    catch (Exception ex)
                    {
                        Logger.error(ex);
                    }
                    finally
                    {
                        // Runs in `finally` so the activity screen is hidden whether the load
                        // succeeds or throws.
                        MApplication.Instance.Platform.HideActivityScreen();
                    }
                    // A null body after a failed or empty load ends the method silently, apart
                    // from the log entry.
                    if (body != null)
                    {
                        try
                        {
                            OpenDocument(body, tempFilename);
                        }
                        catch (CommunicationException e)
                        {
                            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Warn);
                        }
                    }
                }
            }
        }
    }
}

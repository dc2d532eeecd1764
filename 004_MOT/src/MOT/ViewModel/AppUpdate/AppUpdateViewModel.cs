using System;
using System.Net.Http;
using MOT.Communication.Datatypes;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui.Command;
using System.Threading.Tasks;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Log;

namespace MOT.ViewModel.AppUpdate
{
    /// <summary>
    /// Dialog view model for an app update; download state is static so it survives the dialog
    /// instance.
    /// </summary>
    public class AppUpdateViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        /// <summary>
        /// Incrementata ogni volta che si esegue l'update, azzerata quando si arriva al primo screen (motivi di UI alla pressione del BACK)
        /// Gestire il valore logico        
        /// </summary>
        public static int ScreenCount { get; set; }

        public string CurrentVersion
        {
            get;
            set;
        }

        public string NewVersion
        {
            get;
            set;
        }

        public string DownloadUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Indica che è stata attivata la procedura di 
        /// aggiornamento dell'app..
        /// </summary>
        private static bool _downloadStarted = false;

        private static DateTime _downloadStartedTimestamp;


        /// <summary>
        /// Setting true stamps the current time and setting false resets it to MinValue;
        /// IsDownloadedStartFromMoreThan relies on this.
        /// </summary>
        public static bool DownloadStarted
        {
            get 
            {
                return _downloadStarted;
            }
            set 
            {
                _downloadStarted = value;
                if (!value)
                {
                    Logger.info("AppUpdateViewModel.DownloadStarted: Finished!");
                    _downloadStartedTimestamp = DateTime.MinValue;
                }
                else
                {
                    Logger.info("AppUpdateViewModel.DownloadStarted..");
                    _downloadStartedTimestamp = DateTime.Now;
                }
            }
        }


        public bool MandatoryUpdate
        {
            get;
            set;
        }

        MMenuCommand _cancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), null);
        MMenuCommand _downloadCommand = new MMenuCommand(MApplication.GuiTranslate("StartDownload", "Start download"), null);
        protected MMenuCommand _deferCommand = new MMenuCommand(MApplication.GuiTranslate("Postpone", "Postpone Download"), null);

        /// <param name="motVersion"></param>
        /// <param name="motDownloadUrl"></param>
        /// <param name="onDeferred">
        ///       Callback invocata quando l'utente richiede di posticipare l'update...
        ///       In quesot caso non forziamo il logout dell'applicazione, quanto 
        ///       chiediamo che venga notificato a posteriori quando vogliano fare effetivamente
        ///       l'aggiornamento..
        ///       
        ///       Il null indica che non si desidera gestire questa opzione..
        ///       Metti a disposizione il pulsante nel menu
        /// </param>
        public AppUpdateViewModel(string motVersion, string motDownloadUrl, Action onDeferred = null)
        {
            // Counts open update screens; the close paths reset or decrease it.
            ScreenCount++;
            CurrentVersion = MApplication.Instance.Platform.ApplicationVersion;
            NewVersion = motVersion;
            _onDeferred = onDeferred;

            // A relative download URL is resolved against the selected server address.
            DownloadUrl = FixUrl(motDownloadUrl);
            Logger.info("New version " + motVersion + " available at url " + DownloadUrl);

            _cancelCommand.OnEvent.OnEventPre = OnClose;
            _downloadCommand.OnEvent.OnEventPre = OnDownload;

            // The postpone command starts hidden; only code that sets Visible will show it.
            _deferCommand.Visible = false;
            _deferCommand.OnEvent.OnEventPre = OnDefer;
        }

        
        private readonly Action _onDeferred;


        private EventResult OnDefer(MEvent ev)
        {
            // The callback is copied before the dialog is closed, so it can still be invoked after
            // CloseDialog.
            var onDeffered = _onDeferred;

            // Io sono una dialog "Logout".. quando mi chiudono il dialog, chiudo anche la pagina parent..
            ScreenCount = 0;
            XApplication.Instance.CloseDialog(this);

            // Torno alla schermata di login-------------
            MLApplication.MLInstance.AppUpdateDeferred = true;
            onDeffered?.Invoke();
            return EventResult.Canceled(); 
        }


        /// <summary>
        /// Le URL di balst vengono restituite senza schema & host name (quindi non well-formed), in questi casi bisogna
        /// attaccargli l'indirizzo del server...
        /// </summary>
        private string FixUrl(string motDownloadUrl)
        {
            if (Uri.IsWellFormedUriString(motDownloadUrl, UriKind.Absolute))
                return motDownloadUrl;

            // Throws if SelectedServerAddress is not an absolute URI.
            return new Uri(new Uri(MLApplication.MLInstance.Preferences.SelectedServerAddress), motDownloadUrl).ToString();
        }

        // viene chiamata quando il fialog popup viene mostrato
        public virtual void AssignMenuCommands (XDialog xcs)
        {
            // A mandatory update offers no cancel, only download and postpone.
            if (!MandatoryUpdate)
                xcs.AddMenuElement(_cancelCommand);
            xcs.AddMenuElement(_downloadCommand);
            xcs.AddMenuElement(_deferCommand);
        }

        protected EventResult OnDownload(MEvent ev)
        {
            // The dialog closes before the platform download starts; the platform then reports
            // back through OnActionDone or OnFails.
            _closeDialog();

            ScreenCount = 0;

            //Devo far scaricare l'APK sul device e chiudere graziosamente tutto...
            MApplication.Instance.Platform.AppUpdate(DownloadUrl, OnActionDone, OnFails);       
            // Set after AppUpdate returns; if the platform calls OnActionDone synchronously, this
            // line overwrites its result with true.
            DownloadStarted = true;
            return EventResult.Canceled();
        }

        private void OnActionDone(bool value)
        {
            Logger.info($"{this}.OnActionDone: '{value}'");
            DownloadStarted = value;
        }

        private void OnFails()
        {
            /* Sul client nativo si sono verificato di gestire mulitipli messaggi di errore. 
               Se l'errore avviene in più punti del flusso, l'obj _downloadStarted, introdotto proprio
               per gestire questo scenario, viene verificato troppo tardi e risulta perciò inefficace... */

            MApplication.Instance.ShowMessage(
                MApplication.Translate("Error", "Error"),
                MApplication.Translate("InstallationFailed", "The new version cannot be correctly dowloaded. This issue must be signaled to administrators"),
                MessageType.Info);

            // Se non la scarico, effettuo il logout dell'utente..
            MLApplication.MLInstance.Logout();
        }

        protected EventResult OnClose(MEvent ev)
        {
            _closeDialog();
            return EventResult.Canceled();
        }

        private void _closeDialog()
        {
            ScreenCount--;
            XApplication.Instance.CloseDialog(this);
        }


        protected override void Dispose(bool disposing)
        {
            Logger.info("AppUpdateViewModel.Dispose called");
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controlli di integrità e di coerenza nello scenario
        /// in cui l'update dell'app si rompa o vada in loop
        /// </summary>
        internal static bool IsDownloadedStartFromMoreThan(int maxMin)
        {
            // MinValue means no download is in progress, so no timeout is reported.
            if (_downloadStartedTimestamp == DateTime.MinValue)
            {
                Logger.info($"AppUpdateViewModel.IsDownloadedStartFromMoreThan: _downloadStartedTimestamp == DateTime.MinValue");
                return false;
            }

            // For example, started 12 minutes ago with maxMin 10 gives elapsedMin 12 and returns
            // true.
            var elapsedMin = (DateTime.Now - _downloadStartedTimestamp).TotalMinutes;
            var retVal = elapsedMin > maxMin;
            
            if (elapsedMin > maxMin)
            {
                Logger.warn($"AppUpdateViewModel.IsDownloadedStartFromMoreThan: Downloaded started at: '{_downloadStartedTimestamp}' " +
                    $"and not yet finished. elapsedMin: {elapsedMin} - MaxAllowed: {maxMin}");
            }
            return retVal;
        }

        public static void ResetStaticProperties()
        {
            DownloadStarted = false;
            ScreenCount = 0;
            _downloadStartedTimestamp = DateTime.MinValue;
        }
    }
}

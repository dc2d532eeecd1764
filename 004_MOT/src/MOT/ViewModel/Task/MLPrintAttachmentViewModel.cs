/*
 * Collects the destination for a task's attachments and opens the attachment list for it. There
 * are four channels, identified by the MLPrintAttachmentConstants codes: the task's default
 * printer, a printer found by a location search and then a device search, a fax field and an email
 * address. Each OnPrintCommand method checks its own input and calls OnOpenAttachList only if the
 * check passes; OnOpenAttachList turns the code into the value the list view model needs. The
 * location search fetches that location's devices inside a platform event and caches them in
 * _locationDevices, which the device search then receives. The Location, SelNetLocation and
 * SelDevice setters cascade, so clearing a location also clears the device.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;
using MOT.ViewModel.Task;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MOT.ViewModel.Task
{
    /// <summary>
    /// These channel codes are passed to the attachment list view model and used as switch cases in
    /// OnOpenAttachList, so they must stay distinct compile-time constants. MAXSEARCHRESULT caps
    /// the device lookup and is shown in the pagination warning.
    /// </summary>
    public class MLPrintAttachmentConstants
    {
        public const int RESOURCEATTACHMENT = 10;
        public const int DEVICEATTACHMENT = 20;
        public const int FAXEMAILATTACHMENT = 30;
        public const int EMAILATTACHMENT = 90;
        public static readonly int MAXSEARCHRESULT = 100;
    }

    public class MLPrintAttachmentViewModel : XViewModel
    {
        /// <summary>
        /// The navigation marker name; every screen opened from here first brings the stack back to
        /// this marker.
        /// </summary>
        static public readonly string STACKMARK = "PRINTATTACHMENT";

        /// <summary>
        /// Devices of the chosen network location, filled by the location search callback. Null
        /// means there is no lookup result, and the field is passed as-is to the device search view
        /// model.
        /// </summary>
        private List<MPrintDevice> _locationDevices;

        // Attach INPUT GUI
        private string _faxEmail;
        private string _emailTo;
        // locatoin search
        private string _location;
        private MNetworkLocation _selSelNetLocation;
        // device search
        private string _device;
        private MPrintDevice _selDevice;

        public MTask MTask { get; set; }
        
        public string FaxEmail
        {
            get
            {
                return _faxEmail;
            }
            set
            {
                SetProperty(ref _faxEmail, value);
            }
        }

        public string EmailTo
        {
            get { return _emailTo; }
            set { SetProperty(ref _emailTo, value); }
        }

        // ------- Location -------

        public string Location
        {
            get { return _location; }
            // Emptying the text clears the chosen location and the cached devices before the value
            // is stored; through SelNetLocation this also clears the device. Non-empty text leaves
            // the current selection untouched.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SelNetLocation = null;
                    _locationDevices = null;
                }
                SetProperty(ref _location, value);
            }
        }

        public MNetworkLocation SelNetLocation
        {
            get { return _selSelNetLocation; }
            // Every location assignment, even to the same value, resets the device, so a device
            // from the previous location cannot stay selected.
            set
            {
                _selSelNetLocation = value;
                SelDevice = null;
            }
        }

        // ------- Device ---------

        public string Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        public MPrintDevice SelDevice
        {
            get { return _selDevice; }
            // Keeps the Device text in step with the selection: a device sets its Name, and null
            // sets an empty string.
            set
            {
                _selDevice = value;
                Device = _selDevice != null ? _selDevice.Name : "";
            }
        }

        public MLPrintAttachmentViewModel(MTask mtask, int attachId = -1)
        {
            this.MTask = mtask;
        }

        public void OnSearchLocationCommand()
        {
            // Blank or whitespace-only text stops the search with a warning, and no screen is
            // opened.
            if (string.IsNullOrEmpty(Location) || string.IsNullOrWhiteSpace(Location))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"), MApplication.Translate("MLPrintAttachment_LocSearchCriteriaNotValid", "Search criteria are not valid(at least 2 characters)"), MessageType.Warn);
                return;
            }

            MNetworkLocationSearchViewViewModel networkSearchViewModel = new MNetworkLocationSearchViewViewModel(Location);
            // Runs when a location is picked on the search screen. It stores the location, which
            // clears the device, then shows its short name in Location; because that name is
            // non-empty, the Location setter does not clear the selection again.
            networkSearchViewModel.OnNetworkLocationSelected = delegate (MNetworkLocation selLocation)
            {
                SelNetLocation = selLocation;
                Location = _selSelNetLocation != null ? _selSelNetLocation.ShortName : "";

                // set devices resout vm variable, look if only one device exist and set this to selecetd device (modes pririntDevice)
                MApplication.Instance.Platform.ExecuteEvent(
                    new MEventHandler(
                        delegate (MEvent a, EventResult b)
                        {
                            try
                            {

                                // The cache is reset before the lookup so that devices of a
                                // previous location do not survive a failed or empty lookup.
                                _locationDevices = null;
                                MPrintDeviceResponse resDevice = MonoService.Instance.GetprintDevicesByNetLocId(SelNetLocation.Id, MLPrintAttachmentConstants.MAXSEARCHRESULT);
                                if (resDevice != null && resDevice.List.Count > 0)
                                {
                                    // The cached device list is filled only when the lookup
                                    // finds devices; an empty result leaves no cached list.
                                    _locationDevices = new List<MPrintDevice>();
                                    _locationDevices.AddRange(resDevice.List);

                                    // A negative DiffCount shows the warning that the result holds
                                    // more than MAXSEARCHRESULT entries, but the returned list is
                                    // still cached and used.
                                    if(resDevice.DiffCount < 0)
                                    {
                                        MApplication.Instance.ShowMessage(MApplication.Translate("Warning"), MApplication.Translate("MLPrintAttachmentViewModel_PaginationWarning", "Result contains more then {0} entries", MLPrintAttachmentConstants.MAXSEARCHRESULT), MessageType.Warn);
                                    }
                                }

                            }
                            catch (CommunicationException e)
                            {
                                // On a communication failure the error text is shown and the event
                                // is cancelled; _locationDevices stays null from the reset above.
                                MApplication.Instance.ShowMessage(MApplication.Translate("Error"), e.Message, MessageType.Error);
                                return EventResult.Canceled();
                            }
                            return EventResult.OK(null);
                        }
                        ,
                        delegate (MEvent a, EventResult b)
                        {
                            // Exactly one cached device is selected without asking. A null cache
                            // or several devices open the device search instead, which then
                            // receives the cached list or none.
                            if (_locationDevices != null && _locationDevices.Count == 1)
                            {
                                SelDevice = _locationDevices[0];
                                OnPropertyChanged("Device");
                            }
                            else
                            {
                                OnSearchDeviceCommand();
                            }
                        }
                    )
                );
            };

            XScreen xScrn = MLApplication.MLInstance.XViewFatory.CreateNetworkLocationSearchView(networkSearchViewModel);
            // Going back to this screen's marker before navigating places the search screen
            // directly above the attachment screen.
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            XApplication.Instance.NavigateTo(xScrn, EvviRel.AppBase.Gui.NavigationType.Back);
        }

        public void OnSearchDeviceCommand()
        {
            // The device search gets the current Device text as its search term, the cached
            // devices (possibly null) and the location's short name, or null when no location is
            // chosen.
            string selectedNetLoc = (SelNetLocation != null) ? SelNetLocation.ShortName : null;

            MPrintDeviceSearchViewViewModel deviceSearchViewViewModel = new MPrintDeviceSearchViewViewModel(Device, _locationDevices, selectedNetLoc);
            deviceSearchViewViewModel.OnItemSelected = delegate (MPrintDevice selDevice)
            {
                SelDevice = selDevice;
                OnPropertyChanged("Device");
            };

            XScreen xScrn = MLApplication.MLInstance.XViewFatory.CreatePrintDeviceSearchView(deviceSearchViewViewModel);
            XApplication.Instance.BackToPreviousMarker(STACKMARK);
            XApplication.Instance.NavigateTo(xScrn, EvviRel.AppBase.Gui.NavigationType.Back);
        }
        public void OnPrintCommandResource()
        {
            // A missing default device and one with Id -1 both count as having no default printer.
            // Passing this check is what lets OnOpenAttachList read DefaultPrintDevice.Id.
            if (MTask.DefaultPrintDevice == null || (MTask.DefaultPrintDevice != null && MTask.DefaultPrintDevice.Id == -1))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"), MApplication.Translate("MLPrintAttachment_No_Default_Printer_Setted", "No Default Printer is setted for this task"), MessageType.Warn);
                return;
            }
            else
            {
                OnOpenAttachList(MLPrintAttachmentConstants.RESOURCEATTACHMENT);
            }

        }
        public void OnPrintCommandDevice()
        {
            // SelDevice must be set here because the device case in OnOpenAttachList reads
            // SelDevice.Id.
            if (SelDevice == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"), MApplication.Translate("MLPrintAttachment_NoDeviceSelected", "No Device Selected"), MessageType.Warn);
                return;
            }
            else
            {
                OnOpenAttachList(MLPrintAttachmentConstants.DEVICEATTACHMENT);
            }
        }
        public void OnPrintCommandFax()
        {
            // The fax field is only checked for being non-blank; no format check applies.
            if (string.IsNullOrEmpty(FaxEmail) || string.IsNullOrWhiteSpace(FaxEmail))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"), MApplication.Translate("MLPrintAttachment_FaxFormatError", "Please insert a valid value"), MessageType.Warn);
                return;
            }
            else
            {
                OnOpenAttachList(MLPrintAttachmentConstants.FAXEMAILATTACHMENT);
            }
        }
        public void OnPrintCommandEmail()
        {
            // The address must be non-blank and must pass isValidEmail before the list opens.
            if (string.IsNullOrEmpty(EmailTo) || string.IsNullOrWhiteSpace(EmailTo) || !isValidEmail(EmailTo))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning"), MApplication.Translate("MLPrintAttachment_EmailFormatError", "Please insert a valid value"), MessageType.Warn);
                return;
            }
            else
            {
                OnOpenAttachList(MLPrintAttachmentConstants.EMAILATTACHMENT);
            }
        }

        private bool isValidEmail(string email)
        {
            bool retval = false;
            try
            {
                retval = Regex.IsMatch(email, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Maps the channel code to the value the list needs: the default device Id or the selected
        /// device Id as text, or the fax or email text. The device cases read Id without a null
        /// check, so the matching OnPrintCommand check must have passed first. An unknown code
        /// leaves value null.
        /// </summary>
        public virtual void OnOpenAttachList(int code)
        {
            string value = null;

            switch (code)
            {
                case MLPrintAttachmentConstants.RESOURCEATTACHMENT:
                    value = MTask.DefaultPrintDevice.Id.ToString();
                    break;

                case MLPrintAttachmentConstants.DEVICEATTACHMENT:
                    value = SelDevice.Id.ToString();
                    break;

                case MLPrintAttachmentConstants.FAXEMAILATTACHMENT:
                    value = FaxEmail;
                    break;

                case MLPrintAttachmentConstants.EMAILATTACHMENT:
                    value = EmailTo;
                    break;

                default:
                    break;
            }

            OpenPageList(code, value);
        }

        /// <summary>
        /// A null value, such as from an unknown code, only logs an error and stays on this screen.
        /// Otherwise the list view model gets the task, code and value, and its screen opens above
        /// this screen's marker.
        /// </summary>
        protected void OpenPageList(int code, string value)
        {
            if (value != null)
            {
                MLPrintAttachmentListViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreatePrintAttachmentListViewModel(MTask, code, value);
                XScreen xScrn = MLApplication.MLInstance.XViewFatory.CreatePrintAttachmentListView(viewModel);

                XApplication.Instance.BackToPreviousMarker(STACKMARK);
                XApplication.Instance.NavigateTo(xScrn, EvviRel.AppBase.Gui.NavigationType.Back);
            }
            else
            {
                Logger.error("Cannot open printable attachment list value => {0} , cannot be null", value);
            }
        }

        public override void AssignMenuCommands(XScreen xcs)
        {

        }
    }
}

/*
 * Lets the user send print output to the resource's default device, to a device found by network
 * location, to a fax value or to an email address. MLPrintViewModel collects and checks the input,
 * then hands a numeric code and a value to MLPrintHandler.OnPrint. OnPrint passes both to the
 * MLPrintExecutor given at construction and then raises OnPrintSelectionDone. Picking a location
 * on the search screen loads that location's devices in the background. It then either selects the
 * single device found or opens the device search over the loaded list. Email and fax values are
 * kept in preferences, so the next view model starts with them.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;

using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;

using MOT.ViewModel.Task;

namespace MOT.ViewModel.Print
{
    /// <summary>
    /// Receives the code and value chosen on the print screen; subclasses decide what Print does
    /// with them.
    /// </summary>
    public abstract class MLPrintExecutor
    {
        public abstract void Print(int code, String value);
    }

    public class MLPrintHandler : BindableBase
    {
        /// <summary>
        /// Raised after every OnPrint call, whether or not an executor is set.
        /// </summary>
        public Action OnPrintSelectionDone;

        public MLPrintExecutor PrintExecutor { get; private set; }
        public MLPrintHandler(MLPrintExecutor printExecutor)
        {
            PrintExecutor = printExecutor;
        }

        // default values for printer
        public virtual void HandleDefaultPrintDevice(PropertyContainer defaultPrintDevices) // derived classes could set values inside
        {
        }

        /// <summary>
        /// Prints with code 10 to the logged-in user's resource default device. The id is read only
        /// when there is a user with a resource, that resource has a default device and its
        /// dispatch destination is DISPATCH_DESTINATION_RESOURCE. Otherwise, or when the id is -1,
        /// a warning is shown and neither the executor nor OnPrintSelectionDone is called.
        /// </summary>
        public virtual void PrintCommandResource()
        {
            // check if resource printer is setted
            String idRD = null;
            MUser user = MLApplication.MLInstance.ResourceModel.User;
            MResource mres = user == null ? null : user.Resource;
            if(mres != null 
                && mres.ResourceDefPrintDevice != null 
                && mres.DispatchDestination == MResource.DISPATCH_DESTINATION_RESOURCE)
            {
                idRD = mres.ResourceDefPrintDevice.Id.ToString() ?? "";
            }

            // if the defPrinter is invalid ignore it
            if (idRD == null || idRD == "-1")
            {
                EvviRel.AppBase.MApplication.Instance
                    .ShowMessage(MApplication.Translate("Warning", "Warning"),
                      MApplication.Translate("MLPrintAttachment_No_Default_Printer_Setted", "No Default Printer is setted for this task"));
                return;
            }

            OnPrint(10, idRD);
        }

        /// <summary>
        /// Shared end point of every print command. With a null PrintExecutor nothing is printed,
        /// but OnPrintSelectionDone still fires, so listeners hear that the selection is done
        /// either way.
        /// </summary>
        public virtual void OnPrint(int code, String value)
        {
            if (PrintExecutor != null)
            {
                PrintExecutor.Print(code, value);
            }

            if (OnPrintSelectionDone != null)
            {
                OnPrintSelectionDone();
            }
        }
    }

    public class MLPrintViewModel : XViewModel
    {
        /// <summary>
        /// Marker that both search commands return the navigation stack to before pushing their
        /// search screen.
        /// </summary>
        public static readonly String STACKMARK = "PRINTATTACHMENT";

        /// <summary>
        /// Gets RESOURCE_DEFAULT_PRINTER in the constructor when the resource has a default device,
        /// then goes to the handler's HandleDefaultPrintDevice hook for any further entries.
        /// </summary>
        public PropertyContainer DefaultPrintDevices { get; set; }

        private String _faxEmail;
        public String FaxEmail
        {
            get => _faxEmail;
            set => this.SetProperty(ref _faxEmail, value);
        }

        private String _emailTo;
        public String EmailTo
        {
            get => _emailTo;
            set => this.SetProperty(ref _emailTo, value);
        }

        // location editview
        private String _location;
        public String Location
        {
            get => _location;

            set
            {
                // Clearing the text also clears the chosen location (and through it the device)
                // and the cached device list, so a later device search isn't limited to the old
                // location.
                if (string.IsNullOrEmpty(value))
                {
                    SelNetLocation = null;
                    _locationDevices = null;
                }
                this.SetProperty(ref _location, value);
            }
        }

        /// <summary>
        /// Devices of the selected location, loaded after a location is picked. It is null when
        /// none were found, when the load failed or when the location text was cleared. It is
        /// handed to the device search.
        /// </summary>
        private List<MPrintDevice> _locationDevices;

        private MNetworkLocation _selSelNetLocation;
        public MNetworkLocation SelNetLocation
        {
            get => _selSelNetLocation;

            set
            {
                // Any new location, null included, clears SelDevice, so a device from another
                // location can't stay selected.
                _selSelNetLocation = value;

                SelDevice = null;
            }

        }

        // device editview
        private String _device;
        public String Device
        {
            get => _device;
            set => this.SetProperty(ref _device, value);
        }

        private MPrintDevice _selDevice;
        public MPrintDevice SelDevice
        {
            get { return _selDevice; }

            set
            {
                _selDevice = value;
                // Keeps the Device text in step with the selection; null gives an empty name.
                Device = _selDevice == null ? "" : _selDevice.Name;
            }
        }

        public MLPrintHandler PrintHandler { get; private set; }
        public MLPrintViewModel(MLPrintHandler printHandler)
        {
            // The resource default is added before HandleDefaultPrintDevice runs, so the handler
            // already sees it in the container.
            DefaultPrintDevices = new PropertyContainer();
            PrintHandler = printHandler;

            // set resource default printer

            MUser user = MLApplication.MLInstance.ResourceModel.User;
            if (user != null && user.Resource != null && user.Resource.ResourceDefPrintDevice != null)
            {
                DefaultPrintDevices.AddField("RESOURCE_DEFAULT_PRINTER", user.Resource.ResourceDefPrintDevice.Description);
            }

            // set values of print executor
            printHandler.HandleDefaultPrintDevice(DefaultPrintDevices);

            // set previous used Email/Fax
            String email = MLApplication.MLInstance.Preferences.GetStoredValue("PrintEmail", "");
            // Pre-fills the address last stored by OnPrintCommandEmail; FaxEmail below is restored
            // the same way from PrintFax.
            if (email != null)
            {
                EmailTo = email;
            }

            String fax = MLApplication.MLInstance.Preferences.GetStoredValue("PrintFax", "");
            if (fax != null)
            {
                FaxEmail = fax;
            }
        }

        public void OnSearchLocationCommand()
        {
            // verifico correttezza della ricerca richiesta
            if (string.IsNullOrEmpty(Location) || string.IsNullOrWhiteSpace(Location))
            {
                EvviRel.AppBase.MApplication.Instance
                    .ShowMessage(MApplication.Translate("Warning", "Warning"),
                       MApplication.Translate("MLPrintAttachment_LocSearchCriteriaNotValid",
                            "Search criteria are not valid(at least 2 characters)"));
                return;
            }

            // Vado alla ricerca
            MNetworkLocationSearchViewViewModel viewModel = new MNetworkLocationSearchViewViewModel(Location);
            // registro una callback di netLocation scelta
            viewModel.OnNetworkLocationSelected = (MNetworkLocation selLocation) =>
            {
                // Setting SelNetLocation clears SelDevice, and Location then takes the chosen
                // short name.
                SelNetLocation = selLocation;
                Location = SelNetLocation == null ? "" : SelNetLocation.ShortName;

                // Device loading runs in the background step; what to show next is decided in the
                // post step, once the list is known.
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler()
                {
                    OnEventBackground = (a, b) =>
                    {
                        try
                        {
                            MPrintDeviceResponse response =  MonoService.Instance.GetprintDevicesByNetLocId(SelNetLocation.Id, MLPrintAttachmentConstants.MAXSEARCHRESULT);
                            // When no devices are found, _locationDevices is left null.
                            _locationDevices = null;
                            // At most MAXSEARCHRESULT devices are requested, and a negative
                            // DiffCount is what triggers the warning that there are more.
                            if (response != null && response.List.Count > 0)
                            {
                                _locationDevices = new List<MPrintDevice>();
                                _locationDevices.AddRange(response.List);
                                if (response.DiffCount < 0)
                                {
                                    EvviRel.AppBase.MApplication.Instance
                                        .ShowMessage(MApplication.Translate("Warning", "Warning"),
                                            MApplication.Translate("MLPrintAttachmentViewModel_PaginationWarning",
                                              "Result contains more then {0} entries", MLPrintAttachmentConstants.MAXSEARCHRESULT));
                                }
                            }
                        }
                        catch (CommunicationException ex)
                        {
                            // A communication failure shows the message and cancels the event;
                            // _locationDevices stays null from the reset above.
                            EvviRel.AppBase.MApplication.Instance
                                .ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                            return EventResult.Canceled();
                        }

                        return EventResult.OK(null);
                    },
                    OnEventPost = (a, b) =>
                    {
                        // Exactly one device is selected directly. Zero devices, a null list or
                        // several devices open the device search, which gets the cached list to
                        // choose from.
                        if (_locationDevices != null && _locationDevices.Count == 1)
                        {
                            SelDevice = _locationDevices[0];
                            // Raised again because the Device setter uses SetProperty, which in
                            // BindableBase skips notifying when the name is unchanged.
                            OnPropertyChanged("Device");
                        }
                        else
                            OnSearchDeviceCommand();
                    }
                }, null);

            };

            XScreen screen = MLApplication.MLInstance.XViewFatory.CreateNetworkLocationSearchView(viewModel);
            // The stack returns to STACKMARK before the search screen is pushed.
            XApplication.Instance.BackToPreviousMarker(STACKMARK, true, null, true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        public void OnSearchDeviceCommand()
        {
            var netId = SelNetLocation == null ? null : SelNetLocation.ShortName;
            // The search starts from the current Device text, the cached devices (null when none
            // are held) and the location short name.
            MPrintDeviceSearchViewViewModel viewModel = new MPrintDeviceSearchViewViewModel(Device, _locationDevices, netId);
            // registro una callback di device scelto
            viewModel.OnItemSelected = (MPrintDevice selDevice) =>
            {
                // The chosen device replaces the selection and its name fills Device, notified
                // again for the same reason as after the location search.
                SelDevice = selDevice;
                OnPropertyChanged("Device");
            };

            XScreen screen = MLApplication.MLInstance.XViewFatory.CreatePrintDeviceSearchView(viewModel);
            XApplication.Instance.BackToPreviousMarker(STACKMARK, true, null, true);
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);
        }

        public virtual void OnPrintCommandResource()
        {
            PrintHandler.PrintCommandResource();
        }

        public void OnPrintCommandDevice()
        {
            // Device printing uses code 20 with the device id; with no selection only a warning is
            // shown.
            if (SelDevice == null)
            {
                EvviRel.AppBase.MApplication.Instance
                    .ShowMessage(MApplication.Translate("Warning", "Warning"),
                       MApplication.Translate("MLPrintAttachment_NoDeviceSelected", "No Device Selected"));
                return;
            }

            PrintHandler.OnPrint(20, SelDevice.Id.ToString() ?? "");
        }

        public void OnPrintCommandFax()
        {
            // Any non-blank fax value is accepted. It is stored under PrintFax before printing
            // with code 30.
            if (string.IsNullOrEmpty(FaxEmail) || string.IsNullOrWhiteSpace(FaxEmail))
            {
                EvviRel.AppBase.MApplication.Instance
                    .ShowMessage(MApplication.Translate("Warning", "Warning"),
                       MApplication.Translate("MLPrintAttachment_FaxFormatError", "Please insert a valid value"));
                return;
            }

            MLApplication.MLInstance.Preferences.StoreValue("PrintFax", FaxEmail);
            PrintHandler.OnPrint(30, FaxEmail);
        }

        public void OnPrintCommandEmail()
        {
            // Email must also pass isValidEmail; a valid value is stored under PrintEmail and
            // printed with code 90.
            if (string.IsNullOrEmpty(EmailTo) || string.IsNullOrWhiteSpace(EmailTo) || !isValidEmail(EmailTo))
            {
                EvviRel.AppBase.MApplication.Instance
                    .ShowMessage(MApplication.Translate("Warning", "Warning"),
                       MApplication.Translate("MLPrintAttachment_EmailFormatError", "Please insert a valid value"));
                return;
            }

            MLApplication.MLInstance.Preferences.StoreValue("PrintEmail", EmailTo);
            PrintHandler.OnPrint(90, EmailTo);
        }

        /// <summary>
        /// Matches case-insensitively against a pattern that, among other rules, rejects two dots
        /// in a row in the local part and accepts a bracketed numeric domain. The match is capped
        /// at 250 ms, and a timeout counts as invalid.
        /// </summary>
        private bool isValidEmail(string email)
        {
            bool result = false;

            try
            {
                result = System.Text.RegularExpressions.Regex.IsMatch(email,
                     @"^(?(" + "\"" + @")(" + "\"" + @".+?(?<!\\)" + "\"" + @"@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                     System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                result = false;
            }


            return result;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
        }
    }
}

/*
 * A print handler tied to one task. It reports the task's default printer for display and, when
 * printing is asked for, opens the printable attachment list for that printer.
 * PrintCommandResource checks that a default printer exists and passes its id to OnPrint, which
 * builds the list screen above the print marker.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using Log = EvviRel.AppBase.Log;

namespace MOT.ViewModel.Print
{
    public class MLTaskPrintHandler : MLPrintHandler
    {
        public MTask Task { get; private set; }

        public MLTaskPrintHandler(MLPrintExecutor printExecutor, MTask task)
            : base(printExecutor)
        {
            Task = task;
        }

        public override void HandleDefaultPrintDevice(PropertyContainer defaultPrintDevices)
        {
            // "--" is shown when the task has no default printer.
            string printerDesc = "--";
            if (Task.DefaultPrintDevice != null)
            {
                printerDesc = Task.DefaultPrintDevice.Desc;
            }

            defaultPrintDevices.AddField("TASK_DEFAULT_PRINTER", printerDesc);

        }

        public override void PrintCommandResource()
        {
            // Both a missing printer and a printer with Id -1 count as no printer: the user sees a
            // warning and nothing opens.
            if (Task.DefaultPrintDevice == null || (Task.DefaultPrintDevice != null && Task.DefaultPrintDevice.Id == -1))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Warning", "Warning", new object[] { }),
                                           MApplication.Translate("MLPrintAttachment_No_Default_Printer_Set", "No Default Printer is set for this task", new object[] { }), MessageType.Warn);
                return;
            }
            string value = (Task.DefaultPrintDevice.Id.ToString()) ?? "";
            string address = value;
            address = value;
            // The printer id, as text, is passed to OnPrint together with the code 10.
            OnPrint(10, address);
        }

        /// <summary>
        /// A null value only logs an error. Any other value opens the attachment list for the task,
        /// code and value, above the print screen's marker.
        /// </summary>
        public override void OnPrint(int code, string value)
        {
            // got to Printable Resource selection screen
            if (value != null)
            {
                MLPrintAttachmentListViewModel vm = MLApplication.MLInstance.MLViewModelFactory.CreatePrintAttachmentListViewModel(Task, code, value);
                var screen = MLApplication.MLInstance.XViewFatory.CreatePrintAttachmentListView(vm);

                XApplication.Instance.BackToPreviousMarker(MLPrintViewModel.STACKMARK);
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            }
            else
            {
                Log.Logger.error("Cannot open printable attachment list value => {0} , cannot be null", value);
            }
        }
    }
}

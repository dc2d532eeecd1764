/*
 * Turns a print choice into a print attachment list for one task. For a non-null value it asks the
 * view model factory for a list view model built from Task, the code and the value, creates its
 * view and calls BackToPreviousMarker with an empty marker. A null value is only logged.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;

using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;

using MOT.ViewModel.Task;

namespace MOT.ViewModel.Print
{
    public class MLTaskPrintExecutor : MLPrintExecutor
    {
        /// <summary>
        /// Passed as is to the factory with each print; nothing here checks it for null.
        /// </summary>
        public MTask Task { get; set; }

        public MLTaskPrintExecutor() : base()
        {
        }

        public override void Print(int code, string value)
        {
            // Goto OpenPrintableAttachmentList
            if (value != null)
            {
                MLPrintAttachmentListViewModel viewModel2 = MLApplication.MLInstance.MLViewModelFactory
                   .CreatePrintAttachmentListViewModel(Task, code, value);
                MLApplication.MLInstance.XViewFatory.CreatePrintAttachmentListView(viewModel2);
                XApplication.Instance.BackToPreviousMarker("", true, null, true);
                throw new System.Exception("rev line todo");
            }
            else
            {
                Logger.error("Cannot open printable attachment list value => {0} , cannot be null", value);
            }
        }
    }
}

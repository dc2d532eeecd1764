using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Task;
using EvveTra.Communication.Datatypes.Task;
using EvveTra.ViewModel.TaskAppointment;

namespace EvveTra.ViewModel.Task {
    /// <summary>
    /// Task details that open a web view for booking an appointment for the task.
    /// </summary>
    public abstract class EvveTraTaskDetailsViewModel: MLTaskDetailsViewModel {
        public MWCTask WcTask => MTask as MWCTask;		       

        protected override EventResult OnAppointmentBooking(MEvent ev) {
            var appointmentBookingViewModel = new WCAppointmentBookingViewModel(base.MTask) {
                ConfirmCallBack = (t, slot) => {
                    try {
                        // A communication failure during booking is shown to the user as an error
                        // message rather than passed on.
                        MLApplication.MLInstance.MOTModel.TaskModel.BookAppointment(t, slot);
                    }
                    catch (CommunicationException e) {
                        MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), e.Message, MessageType.Error);
                    }
                }
            };

            var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/AppointmentBooking.html", appointmentBookingViewModel);
            // The booking screen is pushed over the task, as the base's booking does: the booking
            // goes back to the previous screen after the slot is confirmed, and a booking screen
            // set as the only screen left the stack empty. The event is cancelled.
            XApplication.Instance.NavigateTo(screen, NavigationType.Back);

            return EventResult.Canceled();
        }
    }
}

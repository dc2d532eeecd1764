/*
 * Lets the user search bookable appointment slots for one task and book one of them. The
 * constructor sets the defaults: a range from now to one month ahead and the first slot type the
 * task allows. It also hooks the RequestAppointments menu command to GetAppoinments, and
 * AssignMenuCommands puts that command on the screen. GetAppoinments fetches slots through
 * getSlots and shows them sorted by start time. SelectSlot stores the matching slot in _slot and
 * asks for confirmation, and SelectSlotConfirmed then hands the task and slot to ConfirmCallBack,
 * so SelectSlot must run before SelectSlotConfirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;

namespace MOT.ViewModel.TaskAppointment
{
    public class AppointmentBookingViewModel : XViewModel
    {
        public static readonly string StackMarker = "AppointmentBooking";

        private DateTime? _from;
        private DateTime? _to;
        private bool _resourceConstrained;
        private ObservableRangeCollection<MAppointmentSlot> _appointmentSlots;
        /// <summary>
        /// Slot picked in SelectSlot and read by SelectSlotConfirmed once the user confirms; it
        /// stays null when SelectSlot found no match.
        /// </summary>
        private MAppointmentSlot _slot;

        /// <summary>
        /// Receives the task and the confirmed slot. When it is null, a confirmation only clears
        /// the slots and navigates back.
        /// </summary>
        public Action<MTask, MAppointmentSlot> ConfirmCallBack { get; set; }
        
        public MTask Task { get; private set; }

        public DateTime? From
        {
            get
            {
                return _from;
            }
            set
            {
                SetProperty(ref _from, value);
            }
        }

        public DateTime? To
        {
            get
            {
                return _to;
            }
            set
            {
                SetProperty(ref _to, value);
            }
        }

        /// <summary>
        /// Hook for subclasses, called after the flag has changed and the current slots have been
        /// cleared.
        /// </summary>
        protected virtual void PropagateResourceConstrainedFlag()
        {
        }
        public bool ResourceConstrained
        {
            get
            {
                return _resourceConstrained;
            }
            set
            {
                SetProperty(ref _resourceConstrained, value);
                // Slots are fetched with the current flag value (see getSlots), so results from an
                // earlier search no longer apply and are dropped.
                AppointmentSlots.Clear();
                PropagateResourceConstrainedFlag();
            }
        }

        public List<MLOVEntry> SlotTypes { get; protected set; }

        public string SlotType { get; set; }

        public ObservableRangeCollection<MAppointmentSlot> AppointmentSlots
        {
            get
            {
                return _appointmentSlots;
            }

            private set
            {
                SetProperty(ref _appointmentSlots, value);
            }
        }

        /// <summary>
        /// The label comes from translation; the handler is attached in the constructor through
        /// OnEventPre.
        /// </summary>
        protected MMenuCommand RequestAppointments = new MMenuCommand(MApplication.GuiTranslate("GetAppointments", "Check"), null);

        /// <summary>
        /// When true, a confirmed booking also returns to the previous screen.
        /// </summary>
        public bool BackScreenAfterSlotConfirmation = true;
        
        public AppointmentBookingViewModel(MTask t)
        {
            // Task must be assigned before InitSlotTypes, because the default InitSlotTypes reads
            // Task.AllowedSlotTypes.
            Task = t;
            From = DateTime.Now;
            To = DateTime.Now.AddMonths(1);
            // This is a virtual call from the constructor, so a subclass override runs before the
            // subclass constructor body has run.
            InitSlotTypes();
            if (SlotTypes != null && SlotTypes.Any())
            {
                // Preselects the first allowed type. With no allowed types SlotType stays null, so
                // getSlots returns null and a search shows the no-slots message.
                SlotType = SlotTypes[0].Code;
            }
            // Must exist before ResourceConstrained is ever set, because its setter clears this
            // collection.
            AppointmentSlots = new ObservableRangeCollection<MAppointmentSlot>();
            RequestAppointments.OnEvent.OnEventPre = GetAppoinments;
        }

        protected virtual void InitSlotTypes()
        {
            // Keeps only PLANNING_SLOT_TYPE list entries whose code appears in the task's allowed
            // slot types, in the list's own order.
            SlotTypes = MLApplication.MLInstance.LOVManager.GetLov("PLANNING", "PLANNING_SLOT_TYPE").Where(l => Task.AllowedSlotTypes.Contains(l.Code)).ToList();
        }

        protected virtual List<MAppointmentSlot> getSlots()
        {
            // SlotType is parsed as an int, so it must hold a numeric code. With no slot type there
            // are no slots to search.
            if (SlotType == null)
            {
                return null;
            }
            // Remote call that uses the task id, the date range, the numeric slot type and the
            // resource-constrained flag.
            return MLApplication.MLInstance.MonoService.GetPlanningAppointments(Task.Id, From, To, int.Parse(SlotType), ResourceConstrained, null);
        }

        public EventResult GetAppoinments(MEvent _event)
        {
            // Cleared first, so a failed or empty search leaves no stale slots on screen.
            AppointmentSlots.Clear();
            
            try
            {
                // Remote call
                List<MAppointmentSlot> slots = getSlots();
                
                if (slots == null || !slots.Any())
                {
                    MLApplication.MLInstance.ShowMessage(
                        MApplication.Translate("Error", "Error"),
                        MApplication.Translate("NoSlotsFound", "No available slots found."),
                        MessageType.Error);

                    // Canceled signals that nothing was found; a successful search ends with OK
                    // instead.
                    return EventResult.Canceled();
                }
				
                // Sorts ascending by start time. Every returned slot is expected to have StartDt
                // set.
                slots.Sort((x, y) => x.StartDt.Value.CompareTo(y.StartDt.Value));
                AppointmentSlots.AddRange(slots);
            }
            catch (CommunicationException ce)
            {
                // Only communication failures are caught and shown; the method then still returns
                // OK with the empty collection. Other exceptions propagate.
                MLApplication.MLInstance.ShowMessage(
                    MApplication.Translate("Error", "Error"),
                    ce.Message,
                    MessageType.Error);
            }

            return EventResult.OK(AppointmentSlots);
        }

        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(RequestAppointments);
        }

        public void SelectSlot(DateTime start, DateTime end, int slotType)
        {
            // A slot matches only when its start, end and slot type all equal the given values.
            // With no match the method returns silently and nothing is booked.
            _slot = AppointmentSlots.Find(x => x.StartDt.Equals(start) && x.EndDt.Equals(end) && x.SlotType == slotType);
            if (_slot == null)
            {
                return;
            }
            // SelectSlotConfirmed runs only if the user confirms the dialog.
            var confirmation = new MEventHandler(SelectSlotConfirmed);
            MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("Confirm", "Confirm"), 
                MApplication.Translate("BookAppointment?", "Do you want to book the appointment"), 
                confirmation);
        }

        public EventResult SelectSlotConfirmed(MEvent _event)
        {
            if (ConfirmCallBack != null)
            {
                // The flag is copied onto the slot at confirmation time, so the callback sees the
                // value used for the search.
                _slot.RequireCreationResourceConstraint = ResourceConstrained;
                ConfirmCallBack.Invoke(Task, _slot);
            }
            // Cleared whether or not a callback is set.
            AppointmentSlots.Clear();

            if (BackScreenAfterSlotConfirmation)
            {
                XApplication.Instance.BackToPreviousScreen();
            }
            
            return EventResult.Canceled();
        }
    }
}

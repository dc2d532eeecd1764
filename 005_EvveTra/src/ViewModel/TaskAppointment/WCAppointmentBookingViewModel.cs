using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.DB;
using MOT.Utils;
using MOT.ViewModel;
using MOT.ViewModel.TaskAppointment;
using System.Collections.Generic;
using System.Linq;

namespace EvveTra.ViewModel.TaskAppointment
{
    /// <summary>
    /// A <see cref="XViewModel"/> for an appointment booking view. It requests a list of available <see
    /// cref="MAppointmentSlot"/>s and makes the user select the ones agreeing to the condition specified through a
    /// slot type.
    /// </summary>
    public class WCAppointmentBookingViewModel : AppointmentBookingViewModel
    {
        private bool _activateSpecialisedBooking;

        public bool ActivateSpecialisedBooking
        {
            get { return _activateSpecialisedBooking; }
            set
            {
                SetProperty(ref _activateSpecialisedBooking, value);
            }
        }

        /// <summary>
        /// Normal and specialised resource constraints are mutually exclusive; setting either one
        /// clears the other.
        /// </summary>
        private bool _specializedResourceConstrained;


        public bool SpecializedResourceConstrained
        {
            get { return _specializedResourceConstrained; }
            set
            {
                SetProperty(ref _specializedResourceConstrained, value);
                // Slots fetched under the previous constraint are discarded whenever this flag is
                // set, even when the value is unchanged.
                AppointmentSlots.Clear();
                if (value)
                {
                    ResourceConstrained = false;
                }
            }
        }


        protected override void PropagateResourceConstrainedFlag()
        {
            if (ResourceConstrained)
            {
                SpecializedResourceConstrained = false;
            }
        }

        /// <summary>
        /// The specialised-booking option depends on a user grant. Slot types are narrowed to the
        /// country's planning list; if that list is empty, every base slot type is kept.
        /// </summary>
        public WCAppointmentBookingViewModel(MTask t) : base(t)
        {
            ActivateSpecialisedBooking = MOT.Model.MLUserGrants.hasGrant("MonoMOT.WC_SPECIALISED_SE_BOOKING");
       
            var wcSlotTypes = MLApplication.MLInstance.LOVManager.GetLov("WC_PLANNING",
                $"PLANNING_SLOT_TYPE_{MLApplication.MLInstance.Preferences.Country}");
            if (wcSlotTypes.Count>0)
            {
            SlotTypes.RemoveAll(x =>
                wcSlotTypes.All(wcX => wcX.Code != x.Code));
            }
        }

        /// <summary>
        /// Specialised slots come from a separate service call that has no resource-constraint
        /// flag. SlotType must parse as an integer, or int.Parse throws; with no slot type there
        /// are no slots to search.
        /// </summary>
        protected override List<MAppointmentSlot> getSlots()
        {
            if (SlotType == null)
            {
                return null;
            }
            if (SpecializedResourceConstrained)
            {
            return EvveTraApplication.EvveTraInstance.MonoServiceEvveTra.GetPlanningAppointmentsForSpecialisedSE(Task.Id, From, To, int.Parse(SlotType));
            }

            return MLApplication.MLInstance.MonoService.GetPlanningAppointments(Task.Id, From, To,
                    int.Parse(SlotType), ResourceConstrained);
          
        }

       
    }
}

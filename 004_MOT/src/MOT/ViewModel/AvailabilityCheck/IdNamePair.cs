/*
 * Plain holder pairing an integer identifier with a display name.
 */
using EvviRel.AppBase.Model;
using MOT.Storage;

namespace MOT.ViewModel.AvailabilityCheck
{
    public class IdNamePair
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IdNamePair()
        {
        }
    }
}

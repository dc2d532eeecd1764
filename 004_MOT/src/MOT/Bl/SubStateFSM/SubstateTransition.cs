/*
 * Bindable record of one substate transition: its id, display name and target substate name. Name
 * and DestinationSubstateName are set through SetProperty, while Id is a plain auto-property.
 */
using EvviRel.AppBase.Model;

namespace MOT.Bl.SubStateFSM
{
    public class SubstateTransition : BindableBase
    {
        public int Id { get; set; } 

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { this.SetProperty(ref _Name, value); }
        }

        private string _DestinationSubstateName;
        public string DestinationSubstateName
        {
            get { return _DestinationSubstateName; }
            set { this.SetProperty(ref _DestinationSubstateName, value); }
        }

        public SubstateTransition(int id, string name, string dstSubstateName)
        {
            Id = id;
            Name = name;
            DestinationSubstateName = dstSubstateName;
        }

        /// <summary>
        /// Copies all three values from another transition into this instance, so anything bound to
        /// this object sees the new name and destination.
        /// </summary>
        internal void Assign(SubstateTransition selTrans)
        {
            this.Id = selTrans.Id; 
            this.Name = selTrans.Name; 
            this.DestinationSubstateName = selTrans.DestinationSubstateName; 
        }
    }
}

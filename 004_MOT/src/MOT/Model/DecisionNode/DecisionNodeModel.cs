/*
 * Bindable model of one decision step: a caption, a node ID and a fixed option list, plus a
 * mutable notice and selected option. Setting either mutable property goes through SetProperty and
 * then raises DecisionChanged, so listeners hear about every assignment. Each option names the
 * next decision by ID, and the default option uses -1.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;

namespace MOT.Model.DecisionNode
{
    internal class DecisionNodeModel : BindableBase
    {
        public DecisionNodeModel(int nodeId, string decistionCaption,
             IEnumerable<DecisionOptionModel> options,  string notice = null)
        {
            DecisionCaption = decistionCaption;
            NodeId = nodeId;
            // Copies the sequence into a new list; a null options argument throws here.
            Options = new List<DecisionOptionModel>(options);
            _notice = notice;
        }

        public string DecisionCaption { get; private set; }

        public int NodeId { get; private set; }

        public List<DecisionOptionModel> Options { get; private set; }

        private string _notice;

        public string Notice
        {
            get
            {
                return _notice;
            }
            set
            {
                SetProperty(ref _notice, value);
                // Raised unconditionally after SetProperty, whatever SetProperty decides about the
                // value.
                NotifyDecisionChange();
            }
        }

        private string _selectedOption;

        public string SelectedOption
        {
            get
            {
                return _selectedOption;
            }
            set
            {
                SetProperty(ref _selectedOption, value);
                NotifyDecisionChange();
            }
        }

        public event System.EventHandler DecisionChanged;

        private void NotifyDecisionChange()
        {
            // Passes null instead of EventArgs, so handlers must not rely on the event args.
            this.DecisionChanged?.Invoke(this, null);
        }
    }

    public class DecisionOptionModel
    {
        public string Text { get; private set; }

        public int NextDecision { get; private set; }

        public DecisionOptionModel(string text, int nextDecision)
        {
            Text = text;
            NextDecision = nextDecision;
        }

        /// <summary>
        /// Builds a new instance on each access, with empty text and next decision -1.
        /// </summary>
        public static DecisionOptionModel Default => new DecisionOptionModel(string.Empty, -1);
    }
}

/*
 * Pairs a Label with a horizontal panel of radio inputs, which the constructor appends to the
 * panel's children in the order given.
 */
using System.Collections.Generic;
using AppBase.UIXView.DependecyProperty;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using RadioInput = AppBase.UIXView.Elements.Base.RadioInput;

namespace EvviRel.AppBase.UIXView.Elements.Composed
{
    public class LabelRadios : BaseElement, ITextualElement
    {
        private Label _label;
        /// <summary>
        /// Created at field initialisation, so the constructor can add radios to it at once;
        /// assigning another RadiosPanel later leaves those radios behind in the old panel.
        /// </summary>
        private HorizontalPanel _radiosPanel = new ();

        public Label Label
        {
            get => _label;
            set => _label = value;
        }

        public List<LOUIXPropertyBind> LabelBindings
        {
            // Write-only, and it forwards to the Label held at the time of the call.
            set => Label.Bindings = value;
        }

        public HorizontalPanel RadiosPanel
        {
            get => _radiosPanel;
            set => _radiosPanel = value;
        }

        public LabelRadios(Label label, params RadioInput[] radios)
        {
            Label = label;
            RadiosPanel.Children.AddRange(radios);
        }
        
    }
}

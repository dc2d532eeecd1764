/*
 * Pairs a Label with an InputField as one textual element. Icon, badge, fit and input width are
 * not stored here: each of these properties reads and writes straight through to whatever
 * InputField currently holds, so replacing InputField changes what they return. Every constructor
 * ends in the (Label, InputField) constructor, which assigns both parts before the calling
 * constructor's body sets the binding, input type or mandatory class on them.
 */
using System.Collections.Generic;
using AppBase.UIXView.DependecyProperty;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using InputField = AppBase.UIXView.Elements.Base.InputField;

namespace EvviRel.AppBase.UIXView.Elements.Composed
{
    public class LabelInput : BaseElement, ITextualElement
    {
        private bool _floatingLabel = false;
        private Label _label;
        private InputField _inputField;

        /// <summary>
        /// Reads and writes go to the current InputField, so InputField must be set before this
        /// property or the others like it are used.
        /// </summary>
        public Icon Icon
        {
            get => InputField.Icon;
            set => InputField.Icon = value;
        }

        public PositionEnum IconPosition
        {
            get => InputField.IconPosition;
            set => InputField.IconPosition = value;
        }
        
        public Badge Badge
        {
            get => InputField.Badge;
            set => InputField.Badge = value;
        }

        public PositionEnum BadgePosition
        {
            get => InputField.BadgePosition;
            set => InputField.BadgePosition = value;
        }
        
        public bool Fit
        {
            get => InputField.Fit;
            set => InputField.Fit = value;
        }
        
        public bool FloatingLabel
        {
            get => _floatingLabel;
            set => _floatingLabel = value;
        }

        public Label Label
        {
            get => _label;
            set { _label = value; }
        }

        /// <summary>
        /// Write-only, and it forwards the list to the Label held at the time of the call;
        /// assigning a new Label afterwards does not carry these bindings over.
        /// </summary>
        public List<LOUIXPropertyBind> LabelBindings
        {
            set => Label.Bindings = value;
        }

        public Styles.ElementLength InputWidth
        {
            get => InputField.InputWidth;
            set => InputField.InputWidth = value;
        }
        
        public InputField InputField
        {
            get => _inputField;
            set => _inputField = value;
        }

        /// <summary>
        /// Write-only, and it goes to the field held at the time of the call, like LabelBindings.
        /// </summary>
        public List<LOUIXPropertyBind> InputFieldBindings
        {
            set => InputField.Bindings = value;
        }

        /// <summary>
        /// The field is first built as Text and only afterwards given inputType, so the chained
        /// constructor always runs with Text.
        /// </summary>
        /// <param name="mandatory">The label is marked (CSS class "mandatory") as a value the user must give.</param>
        public LabelInput(Label label, KODataBind binding, bool isTextArea = false, InputType inputType = InputType.Text, bool mandatory = false) : this(label, new InputField(null, isTextArea, InputType.Text))
        {
            // By the time this body runs, the chained constructor has already stored the new field
            // in InputField.
            InputField.Input.KOBind = binding;
            InputField.InputType = inputType;
            if (mandatory)
            {
                // The null-conditional skips the mandatory class when no label was given.
                Label?.CSS.Add("mandatory");
            }
        }

        /// <summary>
        /// Builds its own label in the ParagraphBold typography style and a single-line field with
        /// no data binding.
        /// </summary>
        public LabelInput(NlsStringUIX labelNlsString, InputType inputType = InputType.Text) :
            this(new Label(labelNlsString, TypographyUtility.TypographyStyle.ParagraphBold), new InputField(null, false, InputType.Text))
        {
            InputField.InputType = inputType;
        }
        
        public LabelInput(Label label, InputField input)
        {
            Label = label;
            InputField = input;
        }
    }
}

/*
 * Pairs an optional label with an InputField forced to the Radio type. The parameterless
 * constructor creates a default InputField. The other constructors run it, then replace that field
 * with the given one and set Radio on it again.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace AppBase.UIXView.Elements.Base
{
    public class RadioInput : BaseElement
    {
        private Label _label;

        public Label Label
        {
            get => _label;
            set => _label = value;
        }

        private InputField _input;

        public InputField Input
        {
            get => _input;
            set => _input = value;
        }

        public RadioInput()
        {
            if (Input == null)
            {
                Input = new InputField();
            }

            Input.InputType = InputType.Radio;
        }

        public RadioInput(InputField input) : this(null, input)
        {
        }

        public RadioInput(Label label, InputField input) : this()
        {
            Label = label;
            Input = input;
            Input.InputType = InputType.Radio;
        }
    }
}

/*
 * Input element that adds a placeholder, a knockout oninput expression and an input type to
 * BaseElement. Outside code can change the input type only through the virtual SetInputType.
 * Editable is an inverted view of Disabled.
 */
using AppBase.UIXView.DependecyProperty;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public class BaseInputField : BaseElement
    {

        public static readonly LOUIXDependencyProperty TextProperty = LOUIXDependencyProperty.Register("Text", typeof(BaseInputField));
        private NlsStringUIX _placeHolder;
        private string _onInput;
        private InputType _inputType;

        /// <summary>
        /// Sets if the input field can be edited/interacted with
        /// </summary>
        [System.Obsolete("Use IGraphicElement.Disabled")]
        public bool Editable { get => !Disabled; set => Disabled = !value; }
        public NlsStringUIX PlaceHolder { get => _placeHolder; set => _placeHolder = value; }
        /// <summary>
        /// Allows to enter code expression using knockout-binding (update text)
        /// </summary>
        public string Oninput { get => _onInput; set => _onInput = value; }
        /// <summary>
        /// The setter is protected, so outside code changes the type only through SetInputType,
        /// which subclasses can override.
        /// </summary>
        public InputType InputType
        {
            get => _inputType;
            protected set => _inputType = value;
        }

        [System.Obsolete("Use UIXInputField")]
        public BaseInputField() { }

        [System.Obsolete("Use UIXInputField")]
        public BaseInputField(InputType password)
        {
            // This calls a virtual method from the constructor, so an override runs before the
            // subclass's own constructor body.
            SetInputType(password);
        }

        public virtual void SetInputType(InputType inputType)
        {
            this.InputType = inputType;
        }
    }
}

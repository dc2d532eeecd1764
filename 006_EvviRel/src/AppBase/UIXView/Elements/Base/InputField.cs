/*
 * Composes an input control with an optional icon and badge, each placed trailing by default. Most
 * input settings are forwarded to the inner BaseInputField, which becomes a TextareaField when
 * requested at construction. Setting InputType asks the inner field to change its type, then picks
 * a default icon for the date and time types. A static property key named Text is registered with
 * this class as owner.
 */
using AppBase.UIXView.DependecyProperty;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;

namespace AppBase.UIXView.Elements.Base
{
    public class InputField : BaseElement
    {

        public static readonly LOUIXDependencyProperty TextProperty = LOUIXDependencyProperty.Register("Text", typeof(InputField));

        private readonly bool _isTextarea;
        private Icon _icon;
        private bool _fit = true;
        private PositionEnum _iconPosition = PositionEnum.trailing;
        private Badge _badge;
        private PositionEnum _badgePosition = PositionEnum.trailing;
        private BaseInputField _input = new BaseInputField();

        public bool IsTextarea => _isTextarea;

        public bool Fit { get => _fit; set => _fit = value; }

        public Icon Icon { get => _icon; set => _icon = value; }

        public PositionEnum IconPosition
        {
            get => _iconPosition;
            set => _iconPosition = value;
        }

        public Badge Badge { get => _badge; set => _badge = value; }

        public PositionEnum BadgePosition
        {
            get => _badgePosition;
            set => _badgePosition = value;
        }

        public InputType InputType
        {
            get => Input.InputType;
            set
            {
                // The icon choice below reads the type back from Input instead of using value, so
                // it follows whatever type the inner field ended up with. Other types leave Icon
                // and IconPosition unchanged.
                Input.SetInputType(value);

                var inputType = Input.InputType;
                if (inputType == InputType.LoDate)
                {
                    Icon = new Icon(IconType.Calendar);
                    IconPosition = PositionEnum.trailing;
                }

                if (inputType == InputType.LoTime)
                {
                    Icon = new Icon(IconType.Clock1);
                    IconPosition = PositionEnum.trailing;
                }
            }
        }
        
        public ElementLength InputWidth
        {
            get => Input.Width;
            set => Input.Width = value;
        }
        
        public BaseInputField Input
        {
            get => _input;
            set => _input = value;
        }

       
        public InputField(KODataBind inputBind = null, bool isTextarea = false, InputType inputType =  InputType.Text)
        {
            _isTextarea = isTextarea;

            // The textarea swap must come before the binding and type steps below, because both
            // act on whatever Input is at that moment.
            if (IsTextarea)
            {
                Input = new TextareaField();
            }

            if (inputBind != null)
            {
                Input.KOBind = inputBind;
            }

            InputType = inputType;
        }
    }
}

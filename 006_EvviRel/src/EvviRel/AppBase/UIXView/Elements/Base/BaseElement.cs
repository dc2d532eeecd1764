/*
 * Holds the state every view element shares: CSS classes, inline styles, HTML attributes, sizes,
 * flex, visibility, condition, state flags and a knockout binding. It also keeps a table of
 * property bindings keyed by dependency property. The static descriptors are registered once per
 * type and serve as keys for AddPropertyBind and GetPropertyBind. Lists start empty rather than
 * null, and AddStyle and AddStyles return the element so calls can chain.
 */
using System.Collections.Generic;
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    public abstract class BaseElement : IBindableElement, IElement, IGraphicElement
    {
        /// <summary>
        /// Each registration names a property on BaseElement; the returned descriptor is the key a
        /// LOUIXPropertyBind is stored under in _bindings.
        /// </summary>
        public static readonly LOUIXDependencyProperty<bool> VisibleProperty = LOUIXDependencyProperty<bool>.Register("Visible", typeof(BaseElement));
        public static readonly LOUIXDependencyProperty TextColorProperty = LOUIXDependencyProperty.Register("TextColor", typeof(BaseElement));

        private List<string> _css = new List<string>();
        private List<HtmlStyle> _styles = new List<HtmlStyle>();
        private string _id;
        /// <summary>
        /// Starts as an empty KODataBind, so the getter is non-null until a caller assigns another
        /// value.
        /// </summary>
        private KODataBind _kOBind = new KODataBind();
        /// <summary>
        /// Elements are visible unless Visible is set to false.
        /// </summary>
        private bool _visible = true;
        private List<HtmlAttribute> _attributes = new List<HtmlAttribute>();
        private ElementLength _width;
        private ElementLength _height;
        private ElementLength _minHeight;
        private ElementLength _maxHeight;
        private ElementLength _maxWidth;
        private ElementLength _minWidth;
        private ElementPadding _padding;
        private FlexLength _flex;
        private List<string> _conditions = new List<string>();
        private string _condition;
        public static readonly LOUIXDependencyProperty<bool> ConditionProperty = LOUIXDependencyProperty<bool>.Register("Condition", typeof(BaseElement));
        private ElementState _state;
        public static readonly LOUIXDependencyProperty<ElementState> StateProperty = LOUIXDependencyProperty<ElementState>.Register("State", typeof(BaseElement));

        private bool _hoverable;
        private bool _disabled;
        public static readonly LOUIXDependencyProperty MarkingClickProperty = LOUIXDependencyProperty.Register("MarkingClick", typeof(BaseElement));

        public List<string> CSS { get => _css; set => _css = value; }
        public List<HtmlStyle> Styles { get => _styles; set => _styles = value; }
        public string Id { get => _id; set => _id = value; }
        public virtual KODataBind KOBind { get => _kOBind; set => _kOBind = value; }
        public bool Visible { get => _visible; set => _visible = value; }
        public List<HtmlAttribute> Attributes { get => _attributes; set => _attributes = value; }
        public ElementLength Width { get => _width; set => _width = value; }
        public ElementLength Height { get => _height; set => _height = value; }
        public ElementLength MinHeight { get => _minHeight; set => _minHeight = value; }
        public ElementLength MaxHeight { get => _maxHeight; set => _maxHeight = value; }
        public ElementLength MaxWidth { get => _maxWidth; set => _maxWidth = value; }
        public ElementLength MinWidth { get => _minWidth; set => _minWidth = value; }
        public ElementPadding Padding { get => _padding; set => _padding = value; }
        public FlexLength Flex { get => _flex; set => _flex = value; }
        /// <summary>
        /// Joins classes with single spaces, so ["a", "b"] gives "a b" and an empty list gives an
        /// empty string.
        /// </summary>
        public string CSSToString => string.Join(" ", CSS);
        /// <summary>
        /// Null or empty Styles give an empty string; otherwise entries join with "; " and the last
        /// ends with ";", so the declarations the renderer appends stay apart.
        /// </summary>
        public string StylesToString => (!Styles.IsNullOrEmpty()) ? string.Join("; ", Styles) + ";" : string.Empty;
        [System.Obsolete("Use Condition with combination of operators")]
        public List<string> Conditions { get => _conditions; set => _conditions = value; }
        /// <summary>
        /// ConditionalElement builds this expression with Set and And, joining the parts with " and
        /// ".
        /// </summary>
        public string Condition { get => _condition; set => _condition = value; }
        public ElementState State { get => _state; set => _state = value; }
        public bool Hoverable { get => _hoverable; set => _hoverable = value; }
        public bool Disabled { get => _disabled; set => _disabled = value; }

        /// <summary>
        /// Holds one bind per dependency property, keyed by the property the bind itself reports.
        /// </summary>
        private Dictionary<LOUIXDependencyProperty, LOUIXPropertyBind> _bindings = new Dictionary<LOUIXDependencyProperty, LOUIXPropertyBind>();

        private Dictionary<LOUIXDependencyProperty, LOUIXPropertyBind> _binginds { get => _bindings; set => _bindings = value; }

        public void AddPropertyBind(LOUIXPropertyBind bind)
        {
            // Dictionary.Add throws when the same dependency property is already bound, so each
            // property can be bound only once per element.
            _bindings.Add(bind.DependencyProperty, bind);
        }

        /// <summary>
        /// Write-only. Assigning a list adds each bind to the existing table rather than replacing
        /// it, and a null list is ignored. A repeated property throws, as in AddPropertyBind.
        /// </summary>
        public virtual List<LOUIXPropertyBind> Bindings
        {
            set
            {
                if (value == null) return;
                foreach (var item in value.OrEmptyIfNull())
                {
                    AddPropertyBind(item);
                }
            }
        }

        public LOUIXPropertyBind GetPropertyBind(LOUIXDependencyProperty dp)
        {
            // TryGetValue leaves ret null when no bind exists, so callers get null instead of an
            // exception.
            _bindings.TryGetValue(dp, out var ret);

            return ret;
        }

        /// <summary>
        /// Appends the style and returns this for chaining; StylesToString includes the added
        /// entry.
        /// </summary>
        public BaseElement AddStyle(HtmlStyle style)
        {
            this.Styles.Add(style);

            return this;
        }

        /// <summary>
        /// Adds the styles in order. AddRange throws on a null list.
        /// </summary>
        public BaseElement AddStyles(List<HtmlStyle> styles)
        {
            this.Styles.AddRange(styles);

            return this;
        }
    }
}

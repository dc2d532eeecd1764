using System.Collections;
using System.Collections.Generic;

namespace EvviRel.AppBase.UIXView.Elements.Base
{
    /// <summary>
    /// Groups children under Condition and Negate.
    /// </summary>
    public class ConditionalElement : BaseElement, IEnumerable<IElement>
    {
        private List<IElement> _children = new List<IElement>();
        public List<IElement> Children { get => _children; set => _children = value; }
        private bool _negate;
        public bool Negate { get => _negate; set => _negate = value; }
        public ConditionalElement(string conditionObservable):base()
        {
            Condition = conditionObservable;
        }
        public ConditionalElement()
        {
            // Starts with an empty string so Set or And can build the condition; And on an empty
            // condition uses the given condition alone.
            this.Condition = "";
        }
        public ConditionalElement Set(string condition)
        {
            this.Condition = condition;
            return this;
        }
        /// <summary>
        /// Appends plain text with no grouping, so operator precedence follows whatever evaluates
        /// the expression.
        /// </summary>
        public ConditionalElement And(string condition)
        {
            this.Condition = string.IsNullOrEmpty(this.Condition) ? condition : this.Condition + " and " + condition;
            return this;
        }
        public ConditionalElement AddChild(IElement element)
        {
            this.Children.Add(element);
            return this;
        }
        /// <summary>Lets a collection initializer list the children.</summary>
        public void Add(IElement element) => AddChild(element);
        public IEnumerator<IElement> GetEnumerator() => Children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

/*
 * A vertical panel with a title element that can be collapsed. The text-and-icon constructor wraps
 * the title in a bold paragraph Label carrying the icon. It then chains to the element
 * constructor, which stores the title and collapse flags.
 */
using System;
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;


namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class CollapsablePanel : VerticalPanel
    { 
        public IElement Title { get; set; }

        public PValue CollapsingCondition { get; set; }
        public bool DefaultCollapsed;
        public bool DoNotCollapse;

        [Obsolete]
        public LOUIXPropertyBind Collapsed { get; set; }

        public CollapsablePanel(NlsStringUIX title, Icon icon=null, bool defaultCollapsed = false, bool doNotCollapse = false)
            : this(new Label(title, Renderers.standard.TypographyUtility.TypographyStyle.ParagraphBold) { Icon = icon }, defaultCollapsed, doNotCollapse) { }

        public CollapsablePanel(IElement title, bool defaultCollapsed = false, bool doNotCollapse = false)
        {
            // doNotCollapse takes priority: with defaultCollapsed true and doNotCollapse true,
            // DefaultCollapsed ends up false, so a panel that cannot collapse never starts
            // collapsed.
            this.DefaultCollapsed = defaultCollapsed && !doNotCollapse;
            this.Title = title;
            this.DoNotCollapse = doNotCollapse;
        }

        public static readonly LOUIXDependencyProperty CollapsedProperty =
            LOUIXDependencyProperty.Register("Collapsed", typeof(CollapsablePanel));
    }
}

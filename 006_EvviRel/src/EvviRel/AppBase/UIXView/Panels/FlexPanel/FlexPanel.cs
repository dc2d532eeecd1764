/*
 * An abstract base holding flex layout settings for its subclasses. Gap starts as Normal; the
 * other settings keep their type defaults.
 */
namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public abstract class FlexPanel : Panel
    {
        public LayoutAlignment AlignSelf { get; set; }
        
        public LayoutAlignment XAlignment { get; set; }

        public LayoutAlignment YAlignment { get; set; }

        public bool Wrap { get; set; }
        
        public Gap Gap { get; set; } = Gap.Normal;
    }
}

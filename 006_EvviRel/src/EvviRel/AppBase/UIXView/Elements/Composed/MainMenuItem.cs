/*
 * Menu entry built as a ghost-style button with a wrapping paragraph label, a fixed item type, an
 * optional image and optional meta-info text.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Elements.Composed
{
    public class MainMenuItem : Button
    {
        private readonly MenuItemType _type;
        public MenuItemType Type => _type;

        public Image Image { get; set; }
        public TextField MetaInfo { get; set; }

        /// <summary>
        /// With no nlsString, the base keeps its default empty Label, so setting NoWrap below still
        /// has a target.
        /// </summary>
        public MainMenuItem(MenuItemType type = MenuItemType.standardBtn, KODataBind kOBinding = null,NlsStringUIX nlsString = null) : base(nlsString,TypographyUtility.TypographyStyle.Paragraph)
        {
            this._type = type;
            Label.NoWrap = false;
            this.Style = ButtonStyle.Ghost;
            // Replaces the default KODataBind; with the default argument, KOBind becomes null.
            this.KOBind = kOBinding;
        }

        public MainMenuItem AddMetaInfo(string property)
        {
            // Replaces any earlier MetaInfo with a paragraph field whose text comes from a
            // knockout text binding on property.
            MetaInfo = new TextField() { Style = TypographyUtility.TypographyStyle.Paragraph, KOBind = KOBuilder.Text(property)};
            return this;
        }
    }
}

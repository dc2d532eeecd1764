/*
 * Builds standard header, footer and status layouts for UIX view bodies. Most Build methods create
 * an element tree, append it to the given Body's Elements and return the root so callers can add
 * more. The Header overloads all converge on one four-argument BuildKonomaHeader, and the
 * non-dialog variants share the static backCommand binding as their close action. The footer
 * builders nest a status area and an ActionBar in a panel whose left border colour is bound to a
 * view-model property. The status-panel builders only return a Panel, so the caller must place it.
 */
using KOItems = EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using static EvviRel.AppBase.UIXView.Panels.FlexPanel.FlexPanel;
using static EvviRel.AppBase.UIXView.Panels.ActionBar;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using static EvviRel.AppBase.UIXView.UIXViewUtility;
using Newtonsoft.Json;
using static EvviRel.AppBase.UIXView.KOBinding.KOBuilder;


using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;
namespace EvviRel.AppBase.UIXView {
    public static class UIXViewUtility {
        /// <summary>The key as an NlsStringUIX, as NlsStringUIX.Translate gives it.</summary>
        public static NlsStringUIX UIXTranslate(this string nlsKey, string nlsDefault) => NlsStringUIX.Translate(nlsKey, nlsDefault);
        /// <summary>
        /// Dialog headers never get an expander icon and pass no close binder, so they show a title
        /// with no header icons.
        /// </summary>
        public static Header BuildKonomaDialogHeader(NlsStringUIX nlsString, Body body) {
            // A plain NLS string is wrapped in a Title with Heading2 typography, the same style
            // the non-dialog string overloads use.
            return BuildKonomaHeader(new Title(nlsString, TypographyUtility.TypographyStyle.Heading2), body, expanderIcon:false, closeIconBinder: null);
        }
        public static Header BuildKonomaDialogHeader(KODataBind koBind, Body body) {
            // The title text comes from the data binding instead of a fixed string.
            return BuildKonomaHeader(new Title {LabelKOBind = koBind}, body, expanderIcon:false, closeIconBinder: null);
        }
        public static Header BuildKonomaDialogHeader(Title title, Body body) {
            return BuildKonomaHeader(title, body, expanderIcon: false, closeIconBinder: null);
        }
        public static Header BuildKonomaHeader(Title title, Body body) {
            // Non-dialog headers request the expander and use the shared backCommand for the close
            // icon.
            return BuildKonomaHeader(title, body, true, backCommand);
        }
        public static Header BuildKonomaHeader(KODataBind koBind, Body body) {
            return BuildKonomaHeader(new Title {LabelKOBind = koBind}, body, true, backCommand);
        }
        public static Header BuildKonomaHeader(NlsStringUIX nlsString, Body body) {
            return BuildKonomaHeader(new Title(nlsString, TypographyUtility.TypographyStyle.Heading2), body, true, backCommand);
        }

        public static Header BuildKonomaHeader(NlsStringUIX nlsString, Body body, bool expanderIcon, KODataBind closeIconBinder) {
            return BuildKonomaHeader(new Title(nlsString, TypographyUtility.TypographyStyle.Heading2), body, expanderIcon, closeIconBinder);
        }

        /// <summary>
        /// Every other header overload ends here. The header is created, attached to the body and
        /// returned.
        /// </summary>
        public static Header BuildKonomaHeader(Title title, Body body, bool expanderIcon, KODataBind closeIconBinder) {
            // Vertically centres the title and the icons, with no gap between the header's panels.
            var header = new Header { YAlignment = LayoutAlignment.Center, Gap = Gap.None};
            header.InfosPanel.AddChild(title);

            // Even when a caller asks for the expander, it is dropped on phones. For example,
            // passing true on a phone leaves expanderIcon false.
            expanderIcon &= !MApplication.Instance.Platform.IsPhone();

            // A null entry stands in for each icon that is not wanted. The expander click binds to
            // "onExpand", and the close icon uses whatever binding the caller passed.
            header.ActionPanel.AddChild(
                new HorizontalPanel {
                    Gap = Gap.Large,
                    Children = {
                        expanderIcon ? new Icon(IconType.Expand) { KOBind = KOBuilder.Click("onExpand") } : null,
                        closeIconBinder != null ? new Icon(IconType.Close) { KOBind = closeIconBinder } : null
                    }
                }
            );
            
            // Attaching the header here means callers must not add the returned header to the body
            // again.
            body.Elements.Add(header);
            return header;
        }

        /// <summary>
        /// Instead of a Header, this adds a fixed-position icon panel to the body and returns null,
        /// so callers cannot use the result.
        /// </summary>
        public static Header BuildKonomaLegacyHeader(Body body) {

            // Inline styles pin the panel to a fixed offset from the top-right of the viewport,
            // with a z-index so it stays above the page content.
            var closePanel = new HorizontalPanel {
                Styles = {
                    new HtmlStyle(HtmlStyle.HtmlStyleType.position, "fixed"),
                    new HtmlStyle(HtmlStyle.HtmlStyleType.zIndex, "1065"),
                    new HtmlStyle(HtmlStyle.HtmlStyleType.top, "146px"),
                    new HtmlStyle(HtmlStyle.HtmlStyleType.right, "20px")
                },
                Gap = Gap.Large,
                Children = {
                    !MApplication.Instance.Platform.IsPhone() ? new Icon(IconType.Expand) { KOBind = KOBuilder.Click("onExpand") ,
                                                                                           Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.color, "inherit"),
                                                                                                      new HtmlStyle(HtmlStyle.HtmlStyleType.fontSize, "25px")}} : null,
                    new Icon(IconType.Close) { KOBind = backCommand,
                                               Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.color, "inherit"),
                                                          new HtmlStyle(HtmlStyle.HtmlStyleType.fontSize, "25px")} }
                }
            };
            body.Elements.Add(closePanel);
            return null;
        }

        /// <summary>
        /// A single static binding shared by every header that closes via "onClose" with the "back"
        /// argument. It is a public mutable field, so reassigning it changes every header built
        /// afterwards.
        /// </summary>
        public static KODataBind backCommand = Command("onClose", "back", null);


        public static Footer BuildKonomaStandardStatusActionBar(FooterConfig fConfig, Body body)
        {
            // When the config asks for no footer, nothing is added to the body and callers receive
            // null.
            if (fConfig.NoFooter) return null;

            var footer = new Footer(fConfig);
            body.Elements.Add(footer);
            return footer;
        }

        /// <summary>
        /// The footer shows a translated status caption, the bound status text and an ActionBar,
        /// all inside a panel that may carry a coloured left border.
        /// </summary>
        public static Footer BuildKonomaStatusActionBar(string statusColorProperty, string statusTextProperty, Body body) {

            var footer = new Footer(null);
            var vPanel = new VerticalPanel(Gap.None);
            // The border and its colour binding are added only when a colour property name is
            // given. Otherwise the panel has no side border, but the status text bindings below
            // still use the empty name.
            if (!string.IsNullOrEmpty(statusColorProperty)) {
                vPanel.AddStyles(StylesBuilder.BorderLeft(ElementLength.SpacingUnit.normal));
                vPanel.KOBind = KOBuilder.Style(KOItems.KOStyleProperty.borderColor, KOHelpers.Root(statusColorProperty), KOItems.KOBindmodeType.none);
            }
            footer.AddChild(vPanel);
            VerticalPanel statusLabel = null;
            statusLabel = new VerticalPanel() {
                Padding = new ElementPadding(ElementLength.SpacingUnit.normal,
                                             ElementLength.SpacingUnit.normal,
                                             ElementLength.SpacingUnit.none,
                                             ElementLength.SpacingUnit.normal),
                Gap = Gap.Smallest,
                Children = {
                    new TextField(NlsStringUIX.Translate("ar.pusch.opex.pographyStatus", "ar.pusch.opex.pographyStatus"), TypographyUtility.TypographyStyle.Subheading),
                    new HorizontalPanel() {
                        Children = {
                            new TextField() {
                                // The status value is shown as a Heading2 text field whose text
                                // comes from the root property named by statusTextProperty.
                                Style = TypographyUtility.TypographyStyle.Heading2,
                                Padding = new ElementPadding(ElementLength.SpacingUnit.small),
                                KOBind = KOBuilder.Text(KOHelpers.Root(statusTextProperty)).AddStyle(KOItems.KOStyleProperty.background, KOHelpers.KoUnwrap(KOHelpers.RootUnwrap(statusColorProperty)) + "State")
                         .AddStyle(KOItems.KOStyleProperty.color, KOHelpers.KoUnwrap(KOHelpers.Root(statusColorProperty)))
                            }
                        }
                    }
                }
            };
            vPanel.AddChild(statusLabel);

            // The secondary-style action bar sits under the status label inside the same bordered
            // panel.
            vPanel.AddChild(new ActionBar(Elements.Base.ButtonStyle.Secondary));
            body.Elements.Add(footer);

            return footer;
        }

        /// <summary>
        /// This builds the same status block as the footer, but as a standalone panel that is not
        /// added to any body. It carries its border on all sides, with only the left edge given a
        /// width.
        /// </summary>
        public static Panel BuildKonomaStatusPanel(string statusColorProperty, string statusTextProperty) {

            var statusIndicator = new VerticalPanel {
                Styles = {HtmlStyle.BorderSolid(),
                          HtmlStyle.BorderWidth(ElementLength.SpacingUnit.none,
                                                ElementLength.SpacingUnit.none,
                                                ElementLength.SpacingUnit.none,
                                                ElementLength.SpacingUnit.normal)},
                Padding = new ElementPadding(ElementLength.SpacingUnit.normal),
                Gap = Gap.Smallest,
                KOBind = KOBuilder.Style(KOItems.KOStyleProperty.borderColor, KOHelpers.Root(statusColorProperty), KOItems.KOBindmodeType.none)
            };
            // The caption uses the same key for its translation key and its default text.
            statusIndicator.AddChild(new TextField(NlsStringUIX.Translate("ar.pusch.opex.pographyStatus", "ar.pusch.opex.pographyStatus"), TypographyUtility.TypographyStyle.Subheading));
            statusIndicator.AddChild(new HorizontalPanel() {
                Children = {
                    new TextField() {
                        Style = TypographyUtility.TypographyStyle.Heading2,
                        Padding = new ElementPadding(ElementLength.SpacingUnit.small),
                        KOBind = KOBuilder.Text(KOHelpers.Root(statusTextProperty)).AddStyle(KOItems.KOStyleProperty.background, KOHelpers.KoUnwrap(KOHelpers.RootUnwrap(statusColorProperty)) + "State")
                     .AddStyle(KOItems.KOStyleProperty.color, KOHelpers.KoUnwrap(KOHelpers.Root(statusColorProperty)))
                    }
                }
            });
            return statusIndicator;
        }

        /// <summary>
        /// The border colour comes from indexing stateColors, and the panel content comes from the
        /// StatusPanelArgs.
        /// </summary>
        public static Footer BuildKonomaColorStatusActionBar(StatusPanelArgs spa, string statusColorProperty, Body body) {
            var footer = new Footer(null);
            var vPanel = new VerticalPanel(Gap.None);
            if (!string.IsNullOrEmpty(statusColorProperty)) {
                vPanel.AddStyles(StylesBuilder.BorderLeft(ElementLength.SpacingUnit.normal));
                // The property name is put between the brackets as written. For example, "status"
                // gives the binding expression "stateColors[status]".
                vPanel.KOBind = KOBuilder.Style(KOItems.KOStyleProperty.borderColor, "stateColors[" + statusColorProperty + "]", KOItems.KOBindmodeType.none);
            }
            footer.AddChild(vPanel);

            Panel statusPanel = null;
            // The StatusPanelArgs overload is used, so statusColorProperty only affects the border
            // and not the panel content.
            statusPanel = BuildKonomaStatusPanel(spa);

            vPanel.AddChild(statusPanel);
            vPanel.AddChild(new ActionBar(Elements.Base.ButtonStyle.Secondary));
            body.Elements.Add(footer);
            return footer;
        }

        /// <summary>
        /// Builds a two-column status row. Each column is shown only when its own condition holds.
        /// </summary>
        public static Panel BuildKonomaStatusPanel(StatusPanelArgs spa) {
            var left = new VerticalPanel {
                Condition = spa.Condition1,
                Padding = new ElementPadding(ElementLength.SpacingUnit.normal,
                                             ElementLength.SpacingUnit.normal,
                                             ElementLength.SpacingUnit.small,
                                             ElementLength.SpacingUnit.normal),
                Gap = Gap.Smallest
            };
            left.AddChild(new TextField(spa.Label1, TypographyUtility.TypographyStyle.Subheading));
            // When Property1 is null, an empty TextField keeps the column's two-line structure.
            left.AddChild(spa.Property1 != null ? new TextField(spa.Property1, TypographyUtility.TypographyStyle.Heading2)
                                                : new TextField());
            // The right column mirrors the left one but aligns its content to the end edge.
            var right = new VerticalPanel {
                Condition = spa.Condition2,
                Padding = new ElementPadding(ElementLength.SpacingUnit.normal,
                                             ElementLength.SpacingUnit.normal,
                                             ElementLength.SpacingUnit.small,
                                             ElementLength.SpacingUnit.normal),
                Gap = Gap.Smallest, XAlignment = LayoutAlignment.End
            };
            right.AddChild(new TextField(spa.Label2, TypographyUtility.TypographyStyle.Subheading));
            right.AddChild(spa.Property2 != null ? new TextField(spa.Property2, TypographyUtility.TypographyStyle.Heading2)
                                                 : new TextField());
            // SpaceBetween pushes the two columns to opposite edges of the row.
            var StatusPanel = new HorizontalPanel {
                XAlignment = LayoutAlignment.SpaceBetween,
                Children = { left, right }
            };
            return StatusPanel;
        }
    }
}

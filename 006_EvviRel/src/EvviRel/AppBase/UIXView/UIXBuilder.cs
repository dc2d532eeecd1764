/*
 * Static helpers that put elements together into flex panel layouts. InfosAndActionPanelBuilder
 * creates a horizontal panel with a 640px maximum width and auto flex. It replaces any null ref
 * panel with a default vertical panel, adds both panels as children and hands them back through
 * the refs for the caller to fill. InfosAndActionPanel and LeftRightInfoPanel call it and then
 * place the given elements. TextualElementsRow and BarcodeLabelInput build a wrapping spaced row
 * and a scan-enabled input.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView
{
    public static class UIXBuilder
    {
        /// <summary>
        /// Non-null arguments are used as given. The info panel is added before the action panel.
        /// </summary>
        public static FlexPanel InfosAndActionPanelBuilder(ref IPanel? infosPanel, ref IPanel? actionPanel)
        {
            //Main Panel
            FlexPanel flexPanel = new HorizontalPanel();
            flexPanel.CSS = ["max-w-[640px]"];
            flexPanel.Flex = FlexLength.FlexAuto(true);

            //Info's Vertical Panel
            if (infosPanel is null)
            {
                infosPanel = new VerticalPanel()
                {
                    Fit = true
                };
            }

            //ActionPanel
            if (actionPanel is null)
            {
                actionPanel = new VerticalPanel()
                {
                    AlignSelf = LayoutAlignment.Center
                };
            }
            flexPanel.AddChild(infosPanel);
            flexPanel.AddChild(actionPanel);
            
            return flexPanel;
        }
        
        public static FlexPanel InfosAndActionPanel(IElement infos, IElement action, KODataBind? bind = null)
        {
            IPanel? infosPanel = null;
            IPanel? actionPanel = null;
            // Both refs start as null, so the builder creates both panels, and AddChild can be
            // called straight after it returns.
            FlexPanel flexPanel = InfosAndActionPanelBuilder(ref infosPanel, ref actionPanel);
            infosPanel.AddChild(infos);

            actionPanel.AddChild(action);

            // A null bind sets the panel's KOBind to null.
            flexPanel.KOBind = bind;
            return flexPanel;
        }

        public static FlexPanel LeftRightInfoPanel(IElement leftInfos, IElement rightInfos)
        {
            return LeftRightInfoPanel(new[] { leftInfos }, new[] { rightInfos });
        }
        
        public static FlexPanel LeftRightInfoPanel(IEnumerable<IElement> leftInfos, IEnumerable<IElement> rightInfos)
        {
            // Supplying a fit HorizontalPanel lays the left items out in a row instead of the
            // default vertical stack. The action panel is still created by the builder.
            IPanel? infosPanel = new HorizontalPanel()
            {
                Fit = true
            };
            IPanel? actionPanel = null;
            FlexPanel flexPanel = InfosAndActionPanelBuilder(ref infosPanel, ref actionPanel);

            // Children is replaced by a new collection in the given order. For example, two left
            // elements and one right element give a row of two beside an end-aligned column of
            // one.
            infosPanel.Children = [..leftInfos];
            // The builder created a VerticalPanel here, so the test matches and the right-hand
            // items are aligned to the end.
            if(actionPanel is VerticalPanel action)
                action.XAlignment = LayoutAlignment.End;
            actionPanel.Children = [..rightInfos];
            // With wrap on, the right-hand column can drop below the left items when space runs
            // out.
            flexPanel.Wrap = true;
            
            return flexPanel;
        }

        public static HorizontalPanel TextualElementsRow(params ITextualElement[] labelTexts)
        {
            HorizontalPanel horizontalPanel = new HorizontalPanel();
            horizontalPanel.CSS = ["justify-between"];
            horizontalPanel.Wrap = true;
            // With no arguments the row is empty.
            horizontalPanel.Children = [..labelTexts];
            
            return horizontalPanel;
        }
        
        [Obsolete("Use BarcodeLabelInput")]
        public static LabelInput BarcodeLabelInput(string barcodeValue, string barcodeSuffix = "ScanSuffix", string onEnterKey = "Search")
        {
            // The label text is the "NoKVP" entry translated from "KeyList". The same onEnterKey
            // name goes both to KOBuilder.Barcode and to the icon's click binding.
            var barcodeLabel = new LabelInput(
                new Label(NlsStringUIX.Translate("KeyList","NoKVP"),
                    TypographyUtility.TypographyStyle.ParagraphBold),
                KOBuilder.Barcode(barcodeValue, barcodeSuffix, onEnterKey))
            {
                FloatingLabel = true,
                IconPosition = PositionEnum.trailing,
                Icon = new Icon(IconType.Scan)
                {
                    KOBind = KOBuilder.Click(onEnterKey)
                },
            };
            
            return barcodeLabel;
        }
    }
}

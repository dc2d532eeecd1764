/*
 * A labelled barcode input whose binding comes from KOBuilder.Barcode with a value, a suffix and
 * an enter-key action. The short constructor supplies a bold paragraph label translated from
 * Common/Barcode.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.UIXView.Elements.Composed;

public class BarcodeLabelInput : LabelInput
{
    public BarcodeLabelInput(string barcodeValue, string barcodeSuffix = "ScanSuffix", string onEnterKey = "Search")
        : this(
            new Label(NlsStringUIX.Translate("Common", "Barcode"),
                TypographyUtility.TypographyStyle.ParagraphBold), barcodeValue, barcodeSuffix, onEnterKey)
    {
    }

    public BarcodeLabelInput(Label label, string barcodeValue, string barcodeSuffix = "ScanSuffix", string onEnterKey = "Search") : base(label,
        KOBuilder.Barcode(barcodeValue, barcodeSuffix, onEnterKey))
    {
        IconPosition = PositionEnum.trailing;
        Icon = new Icon(IconType.Search);
        // A null or empty onEnterKey still leaves the trailing search icon, but with no click
        // binding.
        if (!string.IsNullOrEmpty(onEnterKey))
        {
            Icon.KOBind = KOBuilder.Click(onEnterKey);
        }
    }
}

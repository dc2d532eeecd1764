/*
 * Builds the input for form fields keyed "Money": a labelled currency entry in an information
 * panel beside a primary button in an action panel, both supplied by one shared panel builder. The
 * entry binds two-way to Value and follows the field's ReadOnly and TextColor. The button shows
 * CurrencyText and runs ClickCmd.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form;

public class MoneyFormFieldTemplate : BaseFormFieldTemplate
{
    public MoneyFormFieldTemplate() : base(["Money"])
    {

    }


    protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
    {
        EvviRel.AppBase.UIXView.Panels.IPanel infoPanel = null, actionPanel = null;
        // A ref argument must be definitely assigned, hence the null initialisations above; both
        // panels are used below without a null check, so the builder must assign them.
        var fieldPanel = UIXBuilder.InfosAndActionPanelBuilder(ref infoPanel, ref actionPanel);

        // The Mobiscroll currency input pushes Value on every input event and is disabled while
        // ReadOnly is true, with ReadOnly itself bound one-way.
        infoPanel.AddChild(new LabelInput(BuildFormLabel(uiwithDebugIfos),
                                          KOBuilder
                                              .LoMobiscroll("Value", new MobiscollConfig() { Types = { MobiscrollTypes.Currency } }, KOBindmodeType.twoway, KOValueUpdateType.input)
                                              .AddDisable(KOHelpers.KoUnwrap<UIFieldBase>(x => x.ReadOnly))
                                              .AddBindmode("ReadOnly", KOBindmodeType.oneway, true)
                                              .AddStyle(KOStyleProperty.color, "TextColor"),
                                          false,
                                          InputType.Number
        )
        {
            KOBind = KOBuilder.Style(KOStyleProperty.color, KOHelpers.KoUnwrap<UIFieldBase>(x => x.TextColor)),
        });

        // The text and command bindings name UIMoneyField members, so the bound item must expose
        // CurrencyText and ClickCmd.
        actionPanel.AddChild(new Button()
        {
            Style = ButtonStyle.Primary,
            KOBind = KOBuilder.Text<UIMoneyField>(x => x.CurrencyText)
                              .AddBindmode<UIMoneyField>(x => x.CurrencyText, KOBindmodeType.oneway, true)
                              .AddCommand<UIMoneyField>(x => x.ClickCmd)
        });

        ((actionPanel as VerticalPanel)!).AlignSelf = LayoutAlignment.End;

        return [fieldPanel];
    }

}

/*
 * A checkbox input field with an optional label. Its constructors first set the Checkbox input
 * type, then attach a binding: either a two-way checked binding built from a name and updated on
 * input, or a ready-made one.
 */
using System;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace AppBase.UIXView.Elements.Base;

public class Checkbox : BaseInputField
{
    public Checkbox()
    {
        InputType = InputType.Checkbox;
    }

    public Checkbox(Label label, string checkedBind = null) : this()
    {
        Label = label;
        if (checkedBind != null)
        {
            KOBind = KOBuilder.Checked(checkedBind, KOBindmodeType.twoway, KOValueUpdateType.input);
        }
    }

    public Checkbox(Label label, KODataBind koBind) : this()
    {
        Label = label;
        if (koBind != null)
        {
            KOBind = koBind;
        }
    }

    private Label _label;

    public Label Label
    {
        get => _label;
        set => _label = value;
    }

    public override void SetInputType(InputType inputType)
    {
        // Any caller that goes through SetInputType, such as InputField's InputType setter, gets
        // this exception on a Checkbox.
        throw new NotImplementedException("The input type of a Checkbox is always Checkbox");
    }
}

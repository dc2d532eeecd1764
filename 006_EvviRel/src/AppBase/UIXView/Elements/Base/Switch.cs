/*
 * A checkbox-typed input with an optional label. Its SetInputType override throws, so its type
 * cannot be changed through that method, for example via InputField's InputType setter.
 */
using System;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace AppBase.UIXView.Elements.Base;

public class Switch : BaseInputField
{
    public Switch()
    {
        InputType = InputType.Checkbox;
    }

    private Label _label;

    public Label Label
    {
        get => _label;
        set => _label = value;
    }

    public override void SetInputType(InputType inputType)
    {
        throw new NotImplementedException("The input type of a Switch is always Checkbox");
    }
}

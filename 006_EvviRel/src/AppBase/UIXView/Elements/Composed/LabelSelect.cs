/*
 * Pairs a label with a Select element. The Select is either given ready-made or built with a
 * binding from the selected, lov, optionsValue and optionsText names.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace AppBase.UIXView.Elements.Composed
{
    public class LabelSelect : BaseElement
    {
        private Label _label;

        public Label Label
        {
            get => _label;
            set => _label = value;
        }

        private Select _select;

        public Select Select
        {
            get => _select;
            set => _select = value;
        }

        public LabelSelect(Label label, string selected, string lov, string optionsValue, string optionsText)
        {
            Label = label;
            // The binding passes null for one KOBuilder.Select argument and uses
            // KOBindmodeType.none as its mode.
            Select = new Select()
            {
                KOBind = KOBuilder.Select(selected, lov, optionsValue, optionsText, null, KOBindmodeType.none)
            };
        }

        public LabelSelect(Label label, Select select)
        {
            Label = label;
            Select = select;
        }
    }
}

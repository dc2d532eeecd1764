using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.ViewModel.Forms.UIX.Templates.Form;
namespace MOT.ViewModel.Forms.Components
{
    public partial class UIScreen
    {
        /// <summary>Locks (or unlocks) every field and table of the screen.</summary>
        public void MakeReadOnly(bool readOnly = true)
        {
            foreach (var field in Fields)
            {
                field.MakeReadOnly(readOnly);
            }
            foreach (var table in Tables)
            {
                table.MakeReadOnly(readOnly);
            }
        }
    }
}

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// The screen as page elements: its field rows, each drawn by the form field templates, bound
    /// to this screen inside the form (Screens()[index]).
    /// </summary>
    public partial class UIScreen
    {
        private string ScreenPath => $"Screens()[{UIForm?.Screens.IndexOf(this) ?? 0}]";

        private VerticalPanel FieldRowsElement()
        {
            return new VerticalPanel
            {
                Fit = true,
                KOBind = KOBuilder.Foreach(ScreenPath + ".FieldRows", KOBindmodeType.writeonly),
                Children = [.. new FormFieldTemplateFactory().BuildFormField(false)]
            };
        }

        /// <summary>
        /// The field rows of this screen, or null when none of its fields is of the given types.
        /// </summary>
        public BaseElement GetFormFieldElement(List<UIFormFieldType> allFieldTypes)
        {
            var names = allFieldTypes.Select(t => t.ToString()).ToList();
            if (!Fields.Any(f => names.Contains(f.FieldType)))
            {
                return null;
            }
            return FieldRowsElement();
        }

        /// <summary>
        /// One tab of the form: the screen's title and its field rows; null for a hidden screen.
        /// </summary>
        public UIXTabPanelItem ScreenUI()
        {
            if (Hidden)
            {
                return null;
            }
            var tab = new UIXTabPanelItem(new TextField(KOBuilder.Text(ScreenPath + ".Title")));
            tab.AddChild(FieldRowsElement());
            return tab;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    /// <summary>
    /// Holds every form field template in order and builds them all into one flat element array.
    /// </summary>
    public class FormFieldTemplateFactory
    {
        List<BaseFormFieldTemplate> baseFormFieldTemplates = new List<BaseFormFieldTemplate>();

        /// <summary>
        /// Each template emits its own elements, which are concatenated in registration order.
        /// Reordering the Add calls changes the output order.
        /// </summary>
        public BaseElement[] BuildFormField(bool uiwithDebugIfos)
            => baseFormFieldTemplates.Select(x => x.Build(uiwithDebugIfos)).ToArray();

        /// <summary>
        /// Templates are registered once here. Every field template must be added before the
        /// NotImplemented one below.
        /// </summary>
        public FormFieldTemplateFactory()
        {
            ///////////////////////////////////////////////////////////////////////////
            /// Template Set
            ///
            baseFormFieldTemplates.Add(new TitleTemplate());
            baseFormFieldTemplates.Add(new TitleAreaTemplate());
            baseFormFieldTemplates.Add(new LabelTemplate());
            baseFormFieldTemplates.Add(new TextTemplate());
            
            ///////////////////////////////////////////////////////////////////////////
            /// Fields
            ///
            baseFormFieldTemplates.Add(new TextBoxTemplate());
            baseFormFieldTemplates.Add(new ComboboxTemplate());
            baseFormFieldTemplates.Add(new ComboboxWithText());
            baseFormFieldTemplates.Add(new CheckboxTemplate());
            baseFormFieldTemplates.Add(new CheckListTemplate("Checklist"));
            baseFormFieldTemplates.Add(new ChecklistAreaTemplate());
            baseFormFieldTemplates.Add(new DateTemplate());
            baseFormFieldTemplates.Add(new DateTimeTemplate());
            baseFormFieldTemplates.Add(new EntityPickerFieldTemplate());
            baseFormFieldTemplates.Add(new CodePickerFieldTemplate());
            baseFormFieldTemplates.Add(new ButtonFormFieldTemplate());
            baseFormFieldTemplates.Add(new MoneyFormFieldTemplate());
            baseFormFieldTemplates.Add(new NumericTemplate());
            baseFormFieldTemplates.Add(new StaticPictureTemplate());
            baseFormFieldTemplates.Add(new PicturesTemplate());
            baseFormFieldTemplates.Add(new BarcodeTemplate());
            baseFormFieldTemplates.Add(new UrlTemplate());

            // Not implemented
            var implementedControlKeys = 
                baseFormFieldTemplates.SelectMany(x => x.ControlKeys).ToArray();
            // The fallback receives the keys of all templates registered above, so a key added
            // after this line would be missing from that list. It is therefore always registered
            // last.
            baseFormFieldTemplates.Add(new NotImplementedTemaplate(implementedControlKeys));
        }
    }
}

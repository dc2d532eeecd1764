/*
 * Collects every form field template in a fixed order and renders all of them in one pass. The
 * constructor fills the list, and BuildFormField calls Build on each template in that order,
 * returning one element per template. The last template is NotImplementedTemaplate, which receives
 * the control keys of every template added before it. The rest of the file defines small templates
 * whose controls bind straight to UIFieldBase or to their own view model's properties.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class FormFieldTemplateFactory
    {
        /// <summary>
        /// The order of this list is the order of the array that BuildFormField returns.
        /// </summary>
        List<BaseFormFieldTemplate> baseFormFieldTemplates = new List<BaseFormFieldTemplate>();

        /// <summary>
        /// Calls Build once per template on every call, so each call produces new elements. With
        /// the 22 templates registered below, that yields a 22-element array.
        /// </summary>
        public BaseElement[] BuildFormField(bool uiwithDebugIfos)
            => baseFormFieldTemplates.Select(x => x.Build(uiwithDebugIfos)).ToArray();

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
            // CheckListTemplate takes its key as an argument; ChecklistAreaTemplate reuses the
            // same class under "ChecklistArea".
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
            // Must stay last, because implementedControlKeys is a snapshot of the list taken just
            // above. A template added after this line would be missing from the keys this template
            // receives.
            baseFormFieldTemplates.Add(new NotImplementedTemaplate(implementedControlKeys));
        }
    }
}

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    /// <summary>
    /// "Title" fields: the field's label as a heading.
    /// </summary>
    public class TitleTemplate : BaseFormFieldTemplate
    {
        public TitleTemplate() : base("Title")
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            // Binds the Label property directly with Heading3 typography instead of calling
            // BuildFormLabel, so uiwithDebugIfos has no effect here.
            return [new Label(nameof(UIFieldBase.Label), TypographyUtility.TypographyStyle.Heading3)];
        }
    }

    /// <summary>
    /// "TitleArea" fields: the label as a sub heading with the field's text below it.
    /// </summary>
    public class TitleAreaTemplate : BaseFormFieldTemplate
    {
        public TitleAreaTemplate() : base("TitleArea")
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return [
                new VerticalPanel
                {
                    // Stacks the subheading label over ValueStr as plain text; neither element
                    // takes input, so the field is display only.
                    Fit = true,
                    Children =
                    [
                        new Label(nameof(UIFieldBase.Label), TypographyUtility.TypographyStyle.Subheading),
                        new TextField(nameof(UIFieldBase.ValueStr))
                    ]
                }
            ];
        }
    }

    /// <summary>
    /// "ChecklistArea" fields: laid out as a check list.
    /// </summary>
    public class ChecklistAreaTemplate : CheckListTemplate
    {
        /// <summary>
        /// Builds exactly the controls of CheckListTemplate; only the control key differs.
        /// </summary>
        public ChecklistAreaTemplate() : base("ChecklistArea")
        {
        }
    }

    /// <summary>
    /// "Barcode" fields: a text input that the scanner fills as if typed.
    /// </summary>
    public class BarcodeTemplate : BaseFormFieldTemplate
    {
        public BarcodeTemplate() : base("Barcode")
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            // Binds the input to Value and disables it by the unwrapped ReadOnly value. Anything
            // the scanner types arrives in Value through this same binding.
            return [
                new LabelInput(BuildFormLabel(uiwithDebugIfos),
                               KOBuilder
                                        .Input(nameof(UIFieldBase.Value))
                                        .AddDisable(KOHelpers.KoUnwrap<UIFieldBase>(x => x.ReadOnly))
                                        .AddBindmode(nameof(UIFieldBase.ReadOnly), KOBindmodeType.oneway, true),
                               false)
            ];
        }
    }

    /// <summary>
    /// "Url" fields: the link text and a button that opens it (UiUrl.OpenUrl).
    /// </summary>
    public class UrlTemplate : BaseFormFieldTemplate
    {
        public UrlTemplate() : base("Url")
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            // The text field binds ValueStr only for display, and the button invokes OpenUrl on
            // the UiUrl view model.
            return [
                new VerticalPanel
                {
                    Fit = true,
                    Children =
                    [
                        BuildFormLabel(uiwithDebugIfos),
                        new HorizontalPanel
                        {
                            Children =
                            [
                                new TextField(nameof(UIFieldBase.ValueStr)),
                                new Button
                                {
                                    KOBind = KOBuilder.Click<UiUrl>(x => x.OpenUrl),
                                    Icon = new Icon(IconType.LinkExternal)
                                }
                            ]
                        }
                    ]
                }
            ];
        }
    }

    /// <summary>
    /// "Pictures" fields: the thumbnails of the attached pictures and the buttons to take, add and
    /// delete pictures; the buttons are off while the field is read only.
    /// </summary>
    public class PicturesTemplate : BaseFormFieldTemplate
    {
        /// <summary>
        /// Takes its key from UIPictures.FieldTypeConst, so the view model and this template share
        /// one constant.
        /// </summary>
        public PicturesTemplate() : base(UIPictures.FieldTypeConst)
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return [
                new VerticalPanel
                {
                    Fit = true,
                    Children =
                    [
                        BuildFormLabel(uiwithDebugIfos),
                        new HorizontalPanel
                        {
                            KOBind = KOBuilder.Foreach<UIPictures>(x => x.AttachList, KOBindmodeType.oneway),
                            Children =
                            [
                                new Image
                                {
                                    // Runs inside the foreach over AttachList, so the bound names
                                    // resolve on each AttachObj item. Every thumbnail gets its src
                                    // from that item's ThumbBodyBase64 and invokes its own
                                    // OnSelectedCmd when clicked.
                                    KOBind = KOBuilder.Attr("src", KOHelpers.NameOf<UIPictures.AttachObj>(x => x.ThumbBodyBase64))
                                                      .AddBindmode<UIPictures.AttachObj>(x => x.ThumbBodyBase64, KOBindmodeType.oneway, true)
                                                      .AddClick(KOHelpers.NameOf<UIPictures.AttachObj>(x => x.OnSelectedCmd)),
                                    MaxWidth = ElementLength.Fit(),
                                    Height = ElementLength.FitContent()
                                }
                            ]
                        },
                        new HorizontalPanel
                        {
                            Children =
                            [
                                new Button
                                {
                                    // Each of the three buttons binds its own UIPictures command
                                    // and is disabled by the field's ReadOnly.
                                    KOBind = KOBuilder.Click<UIPictures>(x => x.TakePictureCmd).AddDisable("ReadOnly"),
                                    Icon = new Icon(IconType.Camera)
                                },
                                new Button
                                {
                                    KOBind = KOBuilder.Click<UIPictures>(x => x.AddPictureCmd).AddDisable("ReadOnly"),
                                    Icon = new Icon(IconType.PlusCircle)
                                },
                                new Button
                                {
                                    KOBind = KOBuilder.Click<UIPictures>(x => x.DeletePictureCmd).AddDisable("ReadOnly"),
                                    Icon = new Icon(IconType.Trash)
                                }
                            ]
                        }
                    ]
                }
            ];
        }
    }
}

/*
 * Builds a material-details page from bound UI elements whose data and click handling come from a
 * page model typed as MLTaskMaterialInfoViewModel and from a separately registered script. The
 * fixed header shows the task material's key and description next to an icon that calls a
 * root-level handler. The main panel stacks three collapsible sections: used, returned and missing
 * materials. Each section renders one list entry per element of a model collection, and each
 * entry's fields show or hide through conditions evaluated against that entry or the page model.
 */
using System.Collections.Generic;
using static EvviRel.AppBase.UIXView.KOBinding.KOHelpers;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Panels;
using MOT.Storage.OM;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Elements.Composed;
using AppBase.UIXView.KOBinding.JS;
using InputField = AppBase.UIXView.Elements.Base.InputField;
using LabelSelect = AppBase.UIXView.Elements.Composed.LabelSelect;

namespace MOT.ViewModel.Task
{
    public class MLTaskMaterialInfoView : EvviRel.AppBase.UIXView.BasePage
    {
        /// <summary>
        /// Path of the HTML page for this view, kept as a constant so other code can refer to it
        /// without an instance.
        /// </summary>
        public const string HtmlPage = "/task/logistics/TaskMaterialInfo.html";

        
        #nullable enable
        public override void SetJSFilePath()
        {
            // Registers the script resource by its full type-qualified name; the click handler and
            // collections bound below are expected to come from it.
            AddJSFilePath("MOT.ViewModel.Task.MLTaskMaterialInfoView.js");
        }

        public override string SetPageTitle()
        {
            // The title is the view's full type name rather than a translated text; the visible
            // title is set in BuildHeader.
            return "MOT.ViewModel.Task.MLTaskMaterialInfoView";
        }

        /// <summary>
        /// Header content sits in the fixed area, so material key and description stay visible
        /// while the sections below scroll.
        /// </summary>
        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // The first panel holds the informational rows, the second the action icons, and the
            // third argument is passed as null.
            fixedHeader.AddChild(UIXBuilder.InfosAndActionPanel(
                    new VerticalPanel()
                    {
                        Children =
                        {
                            new LabelText(new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_MaterialKey", "Material"), TypographyStyle.ParagraphBold), 
                                new TextField( KoUnwrap<MLTaskMaterialInfoViewModel>(x => x.TaskMaterialInfo.MaterialMaster.MaterialKey)  , TypographyStyle.ParagraphBold )),
                            new LabelText(new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_MaterialDescription", "Description"), TypographyStyle.ParagraphBold), 
                                new TextField( KoUnwrap<MLTaskMaterialInfoViewModel>(x => x.TaskMaterialInfo.MaterialMaster.Description), TypographyStyle.ParagraphBold ))
                        } 
                    },
                    new HorizontalPanel() 
                    {
                        Children =
                        {
                            new Icon(IconType.CloudOk)
                            {
                                // Clicking the icon calls the root model's
                                // OpenAdditionalMaterialInfos; stop-bubble keeps the click from
                                // also reaching handlers of enclosing elements.
                                KOBind = KOBuilder.Click(Root("OpenAdditionalMaterialInfos")).AddStopBubble()
                            }
                        }
                    }, 
                    null
                ));
        }

        /// <summary>
        /// Sections are added in this order, so the page always shows used, then returned, then
        /// missing materials from top to bottom.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(_buildUsedPanel());
            mainPanel.AddChild(_buildReturnedPanel());
            mainPanel.AddChild(_buildMissingPanel());
        }
        /// <summary>
        /// Each entry of MissingMaterials gets a delivery location picker and an editable quantity.
        /// </summary>
        private CollapsablePanel _buildMissingPanel()
        {
            // Unlike the other two sections, visibility here depends on the MissingVisible flag of
            // TaskMaterialInfo rather than on whether the list has entries.
            CollapsablePanel missingPanel = new CollapsablePanel(NlsStringUIX.Translate("TaskMaterialInfoView_MissingMaterial", "Missing Material"))
            {
                Condition = new PValue(KoUnwrap<MLTaskMaterialInfoViewModel>(x => x.TaskMaterialInfo.MissingVisible)).Evaluate()
            };

            // The foreach binding repeats the ListItem template once per element, so the
            // item-typed expressions inside resolve against the current element.
            missingPanel.Children.Add(new List()
            {
                KOBind = KOBuilder.Foreach("MissingMaterials"),
                Children =
                {
                    new ListItem
                    {
                        Children =
                        {
                            new VerticalPanel () 
                            {
                                // Fit lets the stacked label and field rows take the available
                                // width of the list item.
                                Fit = true,
                                Children =
                                {
                                    new LabelSelect(
                                        new Label(NlsStringUIX.Translate("TaskMaterialInfoView_DeliveryLocation", "Delivery location")),
                                        new Select(
                                            KOBuilder.Select(
                                                NameOf<TaskMissingMaterial>(x => x.DeliverySl),
                                                Root<MLTaskMaterialInfoViewModel>( x => x.DeliveryLocations),
                                                NameOf<StorageLocation>(x => x.Id),
                                                NameOf<StorageLocation>(x => x.Name1)
                                            )
                                        )
                                    )
                                    {
                                        // The picker writes the chosen location's Id into
                                        // DeliverySl and lists locations by Name1, but it is shown
                                        // only when the root StorageLocations collection holds
                                        // more than one entry.
                                        Condition = MoreThanOne(Root<MLTaskMaterialInfoViewModel>( x => x.StorageLocations))
                                    },
                                    new LabelInput(
                                        new Label(NlsStringUIX.Translate("TaskMaterialInfoView_Quantity", "Quantity")),
                                        new InputField(
                                            KOBuilder.Value<TaskMissingMaterial>(
                                                x => x.Quantity,
                                                KOBindmodeType.twoway
                                            ),
                                            false,
                                            InputType.Number
                                        )
                                    )
                                }
                            }
                        }
                    }
                }
            });
            // The panel is returned unattached; Build adds it to the main panel.
            return missingPanel;
        }
        /// <summary>
        /// Each entry of ReturnedMaterials gets a quantity field and, for tracked materials, a
        /// barcode field.
        /// </summary>
        private CollapsablePanel _buildReturnedPanel()
        {   
            // Any hides the whole section when ReturnedMaterials is empty, so no empty header is
            // drawn.
            CollapsablePanel returnedPanel = new CollapsablePanel(NlsStringUIX.Translate("TaskMaterialInfoView_ReturnedMaterials", "Returned Materials"))
            {
                Condition = new PValue(Any("ReturnedMaterials")).Evaluate()
            };
            // Two-way bindings inside this template write edits straight back into each
            // ReturnedMaterial element.
            returnedPanel.Children.Add(new List()
            {
                KOBind = KOBuilder.Foreach("ReturnedMaterials"),
                Children =
                {
                    new ListItem
                    {
                        // One ListItem per returned material, holding a single vertical stack of
                        // inputs.
                        Children =
                        {
                            new VerticalPanel () 
                            {
                                // Fit lets the inputs take the full width of the entry.
                                Fit = true,
                                Children =
                                {
                                    new LabelInput(
                                        new Label(NlsStringUIX.Translate("TaskMaterialInfoView_Quantity", "Quantity")),
                                        new InputField(
                                            KOBuilder.Value<ReturnedMaterial>(
                                                x => x.Quantity,
                                                KOBindmodeType.twoway
                                            ),
                                            false,
                                            InputType.Number
                                        )
                                    ),
                                    new LabelInput(
                                        new Label(NlsStringUIX.Translate("TaskMaterialInfoView_Barcode", "Barcode")),
                                        new InputField(
                                            KOBuilder.Value<ReturnedMaterial>(
                                                x => x.BarCode,
                                                KOBindmodeType.twoway
                                            ),
                                            false,
                                            InputType.Number
                                        )
                                    ){
                                        // The barcode row appears when the entry's own material
                                        // master has either WarrantyTracking or BackflowTracing
                                        // set; for example, an entry with only BackflowTracing
                                        // true still shows it, and one with both false hides it.
                                        Condition = new PValue(KoUnwrap<ReturnedMaterial>(x => x.MaterialMaster.Value.WarrantyTracking)).Or(new PValue(KoUnwrap<ReturnedMaterial>(x => x.MaterialMaster.Value.BackflowTracing))).Evaluate()
                                    },
                                }
                            }
                        }
                    }
                }
            });
            // The panel is returned unattached; Build adds it second.
            return returnedPanel;
        }
        /// <summary>
        /// Each entry of UsedMaterials gets a storage location picker plus quantity, serial and bin
        /// rows whose visibility depends on the material.
        /// </summary>
        private CollapsablePanel _buildUsedPanel()
        {
            // Any hides the section when UsedMaterials is empty.
            CollapsablePanel usedPanel = new CollapsablePanel(NlsStringUIX.Translate("AvailabilityCheckResponseView_UsedMaterials", "Used Materials"))
            {
                Condition = new PValue(Any("UsedMaterials")).Evaluate()
            };
            // Item-typed expressions in this template read the current UsedMaterial, while Root
            // expressions read the page model shared by every entry.
            usedPanel.Children.Add(new List()
            {
                KOBind = KOBuilder.Foreach("UsedMaterials"),
                Children = 
                {
                    new ListItem
                    {
                        // One ListItem per used material.
                        Children =
                        {
                            new VerticalPanel () 
                            {
                                // Fit lets the rows take the full width of the entry.
                                Fit = true,
                                Children =
                                {
                                    new LabelSelect(
                                        new Label(NlsStringUIX.Translate("TaskMaterialInfoView_StorageLocation", "Storage location")),
                                        new Select(
                                            KOBuilder.Select(
                                                NameOf<UsedMaterial>(x => x.StorageLocationId),
                                                Root<MLTaskMaterialInfoViewModel>( x => x.StorageLocations),
                                                NameOf<StorageLocation>(x => x.Id),
                                                NameOf<StorageLocation>(x => x.Name1)
                                            )
                                        )
                                    )
                                    {
                                        // With zero or one storage location there is nothing to
                                        // choose, so the picker stays hidden and StorageLocationId
                                        // keeps whatever value the model already holds.
                                        Condition = MoreThanOne(Root<MLTaskMaterialInfoViewModel>( x => x.StorageLocations))
                                    },
                                    new LabelInput(
                                        new Label(NlsStringUIX.Translate("TaskMaterialInfoView_Quantity", "Quantity")),
                                        new InputField(
                                            KOBuilder.Value<UsedMaterial>(
                                                x => x.Quantity,
                                                KOBindmodeType.twoway
                                            ),
                                            false,
                                            InputType.Number
                                        )
                                    ){
                                        // The editable quantity shows only when the task's
                                        // material master is not serial-number managed; the flag
                                        // is read from the root model, so every entry switches
                                        // together.
                                        Condition = new PValue(KOHelpers.KoUnwrap(Root<MLTaskMaterialInfoViewModel>(x => x.TaskMaterialInfo.MaterialMaster.SerialNumberManaged))).Negate().Evaluate()
                                    },
                                    new LabelText(new Label(NlsStringUIX.Translate("TaskMaterialInfoView_SerialNumber", "Serial Nr.")),
                                        new TextField() 
                                        {
                                            KOBind = KOBuilder.Value<UsedMaterial>(
                                                x => x.Quantity,
                                                KOBindmodeType.twoway
                                            ),
                                        }
                                    )
                                    {
                                        // This row and the next use the opposite condition of the
                                        // editable quantity, so for serial-number-managed
                                        // materials the entry shows read-only text rows instead of
                                        // an input.
                                        Condition = new PValue(KOHelpers.KoUnwrap(Root<MLTaskMaterialInfoViewModel>(x => x.TaskMaterialInfo.MaterialMaster.SerialNumberManaged))).Evaluate()
                                    },
                                    new LabelText(new Label(NlsStringUIX.Translate("TaskMaterialInfoView_Quantity", "Quantity")),
                                        new TextField() 
                                        {
                                            KOBind = KOBuilder.Value<UsedMaterial>(
                                                x => x.Quantity,
                                                KOBindmodeType.twoway
                                            ),
                                        }
                                    )
                                    {
                                        // Shares the serial-managed condition of the row above, so
                                        // both rows appear or disappear together.
                                        Condition = new PValue(KOHelpers.KoUnwrap(Root<MLTaskMaterialInfoViewModel>(x => x.TaskMaterialInfo.MaterialMaster.SerialNumberManaged))).Evaluate()
                                    },
                                    new LabelText(new Label(NlsStringUIX.Translate("TaskMaterialInfoView_BinLocation", "BinLocation")),
                                        new TextField() 
                                        {
                                            KOBind = KOBuilder.Value<UsedMaterial>(
                                                x => x.BinLocationKey,
                                                KOBindmodeType.twoway
                                            ),
                                        }
                                    )
                                    {
                                        // The bin location row is shown only when the entry's
                                        // BinLocationKey is truthy, so entries without a bin key
                                        // leave it out.
                                        Condition = new PValue(KoUnwrap<UsedMaterial>(x => x.BinLocationKey)).Evaluate()
                                    }
                                }
                            }
                        }

                    }
                }
            });
            // The panel is returned unattached; Build adds it first.
            return usedPanel;
        }
        protected override void BuildHeader()
        {
            // Writes the translated page title into the page body header; the second argument of
            // Translate is the text paired with the key.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("TaskMaterialInfoView_Title", "Material details"), Html.Body);
        }
        #nullable restore
    }
}

/*
 * Describes a task details page as UI elements, not data: a title chosen on the client, a status
 * footer, and a body of fields and navigation entries, all bound to MLTaskDetailsViewModel. Most
 * bindings get their property paths from lambdas via NameOf, Observable or KoUnwrap, so renaming a
 * view model member updates them. A few use plain strings or root function names, and those do not
 * follow a rename. The class keeps no state of its own except the header extension set in the
 * constructor. The base page calls the overrides and renders the result.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System.Collections.Generic;
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.DependecyProperty.Transform;
using static EvviRel.AppBase.UIXView.KOBinding.KOBuilder;
using static EvviRel.AppBase.UIXView.KOBinding.KOHelpers;
using static EvviRel.AppBase.UIXView.UIXViewUtility;

namespace MOT.ViewModel.Task;

/// <summary>
/// Page class whose overrides fill the header, footer and main panel. Subclasses can change the map
/// buttons through the virtual BuildMapButtons without rebuilding the rest of the layout.
/// </summary>
public class MLTaskDetailsView : BasePage
{
    /// <summary>
    /// Public constant, so the HTML view path can be referenced by name instead of repeating the
    /// literal.
    /// </summary>
    public const string HtmlViewConst = "/task/TaskOverview.html";

    /// <summary>
    /// Only the header extension is set here. Every element is built later in the Build overrides,
    /// so the constructor does no layout work.
    /// </summary>
    public MLTaskDetailsView()
    {
        // Adds a script tag to the page head. Bindings that call converter functions by name, such
        // as executionLocationConverter below, need such a function loaded on the page before they
        // are evaluated.
        HeaderExt = "<script src='http://this.is.fake/js/converters.js'></script>";
    }
    
    /// <summary>
    /// Returns a fixed key-like string, not translated text.
    /// </summary>
    public override string SetPageTitle()
    {
        return "UIX.mLogistics.MLTaskDetailsView";
    }  

    /// <summary>
    /// Registers the client script by a string that mirrors this class's namespace and name. The
    /// string is not derived from the type, so it must be edited by hand if the class is renamed or
    /// moved.
    /// </summary>
    public override void SetJSFilePath()
    {
        AddJSFilePath("MOT.ViewModel.Task.MLTaskDetailsView.js");
    }
    
    /// <summary>
    /// The title is decided in the browser, not on the server, because IsTaskWork is only known
    /// once the view model is bound there.
    /// </summary>
    protected override void BuildHeader()
    {
        // Builds a JavaScript conditional as text. The left side checks that IsTaskWork has a
        // valid value and that its unwrapped value is truthy. If IsTaskWork is true, the header
        // shows the "Work Task History Overview" translation. If it is false or not yet set, it
        // shows "Order overview". Both translations are placed inside single-quoted JavaScript
        // literals, so they must not contain an unescaped single quote.
        BuildKonomaHeader(Text(AppBase.UIXView.KOBinding.JS.And.@from(IsValidValue("IsTaskWork"), KOHelpers.KoUnwrap("IsTaskWork")).Evaluate()
                                                      + " ? '" + NlsStringUIX.Translate("TaskWorkHistory_Report_Overiview", "Work Task History Overview") + "' : '" + NlsStringUIX.Translate("TaskOverview_Title", "Order overview") + "'"), Html.Body);
    }

    /// <summary>
    /// The footer is a coloured status bar with one labelled line, and its colour follows the task
    /// status.
    /// </summary>
    protected override void BuildFooter()
    {
        // The activity line joins two view model values with " - ". For example, "A" from
        // StatusAndTime and "B" from ResourceTripStatus show as "A - B". Both are unwrapped, so
        // the line updates when either observable changes.
        var statusPanelArgs = new StatusPanelArgs()
        {Label1 = NlsStringUIX.Translate("TaskOverview.Activity", "Activity"),
                 Property1 = TryJoin(" - ", KoUnwrap<MLTaskDetailsViewModel>(x => x.StatusAndTime), KoUnwrap<MLTaskDetailsViewModel>(x => x.ResourceTripStatus))
        };
        
        // The colour is keyed by the property path of MTask.Status, passed as a name rather than a
        // value, so the bar recolours on the client when the status changes.
        BuildKonomaColorStatusActionBar(statusPanelArgs, NameOf<MLTaskDetailsViewModel>(x => x.MTask.Status), Html.Body);
    }

    /// <summary>
    /// Builds two blocks in order. The first is a collapsible "Task Info" panel holding the task
    /// fields and map buttons. The second is the navigation list that opens the related views. Both
    /// are added to the main panel in that order, so the list renders below the fields.
    /// </summary>
    protected override void Build(MainPanel mainPanel)
    {
        // Each row is a LabelText pairing a subheading label with a TextField whose text is bound
        // to a path under MTask. The duration goes through ToReadableHourMinutes, the schedule
        // start and end through ToHourMinutes, and the execution location through a client-side
        // converter. Rows without a Condition binding always render, even when their value is
        // empty.
        var vPanel = new VerticalPanel()
        {
            Children = new List<IElement>()
                    {
                        new LabelText
                                (label: new Label(title: NlsStringUIX.Translate("TaskOverview_TaskType", "Auftragstyp"),
                                        typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                            textfield: new TextField()
                                      {
                                              Bindings = new List<LOUIXPropertyBind>()
                                              {
                                                      LOUIXPropertyBind.From(TextField.TextProperty,
                                                              NameOf<MLTaskDetailsViewModel>(x => x.MTask.TaskType.Name))
                                              }
                                      }
                        ),
                        new LabelText
                                (label: new Label(title: NlsStringUIX.Translate("TaskOverview_TaskId", "Task Id"),
                                        typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                            textfield: new TextField()
                                      {
                                              Bindings = new List<LOUIXPropertyBind>()
                                              {
                                                      LOUIXPropertyBind.From(TextField.TextProperty,
                                                              NameOf<MLTaskDetailsViewModel>(x => x.MTask.Id))
                                              }
                                      }
                        ),
                        new LabelText
                                (label: new Label(title: NlsStringUIX.Translate("TaskOverview_TaskDuration", "Task Duration"),
                                        typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                            textfield: new TextField()
                                      {
                                              Bindings = new List<LOUIXPropertyBind>()
                                              {
                                                      LOUIXPropertyBind.From(TextField.TextProperty,
                                                              NameOf<MLTaskDetailsViewModel>(x => x.MTask.Duration), LOBindMode.OneWay,
                                                              DateTimeTrasforms.ToReadableHourMinutes)
                                              }
                                      }
                        ),
                        new LabelText
                                (label: new Label(title: NlsStringUIX.Translate("TaskOverview_ScheduledInfo_Start", "Scheduled Info Start"),
                                        typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                            textfield: new TextField()
                                      {
                                              Bindings = new List<LOUIXPropertyBind>()
                                              {
                                                      LOUIXPropertyBind.From(TextField.TextProperty,
                                                              NameOf<MLTaskDetailsViewModel>(x => x.MTask.ScheduleInfo.ScheduledInterval.StartTime), LOBindMode.OneWay,
                                                              DateTimeTrasforms.ToHourMinutes)
                                              }
                                      }
                        )
                                {
                                        // This second Bindings list sits on the LabelText itself,
                                        // not on its TextField. Binding ConditionProperty to
                                        // ScheduledInterval renders the whole row only when an
                                        // interval exists. Without it, StartTime would be read on
                                        // a missing interval. The end row below uses the same
                                        // condition, so the start and end rows appear or disappear
                                        // together.
                                        Bindings = new List<LOUIXPropertyBind>()
                                                   {
                                                           LOUIXPropertyBind.From(BaseElement.ConditionProperty,
                                                                   NameOf<MLTaskDetailsViewModel>(x => x.MTask.ScheduleInfo.ScheduledInterval))
                                                   }
                                },
                        new LabelText
                                (label: new Label(title: NlsStringUIX.Translate("TaskOverview_ScheduledInfo_End", "Scheduled Info End"),
                                        typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                            textfield: new TextField()
                                      {
                                              Bindings = new List<LOUIXPropertyBind>()
                                              {
                                                      LOUIXPropertyBind.From(TextField.TextProperty,
                                                              NameOf<MLTaskDetailsViewModel>(x => x.MTask.ScheduleInfo.ScheduledInterval.EndTime), LOBindMode.OneWay,
                                                              DateTimeTrasforms.ToHourMinutes)
                                              }
                                      }
                        ) { Bindings = new List<LOUIXPropertyBind>()
                                       {
                                               LOUIXPropertyBind.From(BaseElement.ConditionProperty,
                                                       NameOf<MLTaskDetailsViewModel>(x => x.MTask.ScheduleInfo.ScheduledInterval))
                                       }
                          },
                        new LabelText
                                (label: null,
                            textfield: new TextField()
                                      {
                                              Bindings = new List<LOUIXPropertyBind>()
                                              {
                                                      LOUIXPropertyBind.From(TextField.TextProperty,
                                                              NameOf<MLTaskDetailsViewModel>(x => x.MTask.InfoSe))
                                              }
                                      }
                        )
                                {
                                        // The InfoSe row has no label, and it is shown only when
                                        // InfoSe itself satisfies the condition. This avoids an
                                        // empty text line when the task carries no such info.
                                        Bindings = new List<LOUIXPropertyBind>()
                                                   {
                                                           LOUIXPropertyBind.From(BaseElement.ConditionProperty,
                                                                   NameOf<MLTaskDetailsViewModel>(x => x.MTask.InfoSe))
                                                   }
                                },
                        new LabelText
                                (label: new Label(title: NlsStringUIX.Translate("TaskOverview_TaskExecution_Location", "Execution Location"),
                                        typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                            textfield: new TextField()
                                      {
                                              Bindings = new List<LOUIXPropertyBind>()
                                              {
                                                      LOUIXPropertyBind.From(TextField.TextProperty,
                                                              $"executionLocationConverter({Observable<MLTaskDetailsViewModel>(x => x.MTask.ExecutionLocation)})")
                                              },
                                              Styles = new List<HtmlStyle>()
                                              {
                                                      new HtmlStyle(HtmlStyle.HtmlStyleType.whiteSpace, "pre-wrap") 
                                              }
                                      }
                        ),
                        new HorizontalPanel()
                        {
                                Gap = Gap.Normal,
                                Wrap = true,
                                Children = BuildMapButtons()
                        },
                    }
        };
        
        // The navigation list entries each open a related view. Some use KOBind helpers
        // (MarkingClick, MarkingCommand) and others use MarkingClickProperty inside Bindings, and
        // both forms are used for click handlers here. Root(...) names a function on the root view
        // model, while the Observable forms name command properties on MLTaskDetailsViewModel.
        // "OpenReportHistory", "TaskVisitsIndicator" and "TaskMaterialsIndicator" are plain
        // strings that a view model rename would not update. The last entry appears only when
        // IsTaskWork unwraps to true, matching the header's choice of title.
        var taskInfoPanel = new List(ListStyle.Navigation, false)
        {
                Children =
                           {
                                   new ListItem()
                                   {
                                           // Clicking the contacts entry calls
                                           // OpenTaskContactsView on the root view model. The
                                           // entry also shows TaskContactsIndicator beside the
                                           // label.
                                           KOBind = MarkingClick(Root("OpenTaskContactsView")),
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_Contacts", "Contacts"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                                                   new TextField()
                                                   {
                                                           Bindings = new List<LOUIXPropertyBind>()
                                                           {
                                                                   LOUIXPropertyBind.From(TextField.TextProperty,
                                                                           NameOf<MLTaskDetailsViewModel>(x => x.TaskContactsIndicator))
                                                           }
                                                   }
                                           }
                                   },
                                   new ListItem()
                                   {
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_CustomerAppliance", "Serviceobjekt"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading)
                                           },
                                           Bindings = new List<LOUIXPropertyBind>()
                                           {
                                                   LOUIXPropertyBind.From(BaseElement.ConditionProperty,
                                                           NameOf<MLTaskDetailsViewModel>(x => x.CustomerApplianceVisible)),
                                                   LOUIXPropertyBind.From(BaseElement.MarkingClickProperty,
                                                           Root("OpenCustomerApplianceView"))
                                           }
                                   },
                                   new ListItem()
                                   {
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("ServiceContract", "Service Contract"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading)
                                           },
                                           Bindings = new List<LOUIXPropertyBind>()
                                           {
                                                   LOUIXPropertyBind.From(BaseElement.ConditionProperty,
                                                           NameOf<MLTaskDetailsViewModel>(x =>
                                                                   x.MTask.CustomerAppliance.ServiceContracts)),
                                                   LOUIXPropertyBind.From(BaseElement.MarkingClickProperty,
                                                           Root("OpenServiceContract"))
                                           }
                                   },
                                   new ListItem()
                                   {
                                           KOBind = MarkingCommand(Observable<MLTaskDetailsViewModel>(x => x.OpenTaskDetailsCommand)),
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_Details", "Details"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading)
                                           }
                                   },
                                   new ListItem()
                                   {
                                           KOBind = MarkingCommand(Observable<MLTaskDetailsViewModel>(x => x.OpenAttachmentsCommand)),
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_Attachments", "Attachments"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                                                   new TextField(NameOf<MLTaskDetailsViewModel>(x => x.AttachmentsIndicator),
                                                           TypographyUtility.TypographyStyle.Meta)
                                           }
                                   },
                                   new ListItem()
                                   {
                                           KOBind = MarkingCommand(Observable<MLTaskDetailsViewModel>(x => x.OpenTaskVisitsCommand)),
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_TaskVisits", "TaskVisits"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                                                   new TextField("TaskVisitsIndicator",
                                                           TypographyUtility.TypographyStyle.Meta)
                                           }
                                   },
                                   new ListItem()
                                   {
                                           KOBind = MarkingCommand(Observable<MLTaskDetailsViewModel>(x => x.OpenTaskMaterialsCommand)),
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_Materials", "Materials"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                                                   new TextField("TaskMaterialsIndicator",
                                                           TypographyUtility.TypographyStyle.Meta)
                                           }
                                   },
                                   new ListItem()
                                   {
                                           KOBind = MarkingCommand(Observable<MLTaskDetailsViewModel>(x => x.OpenPrintAttachmentCommand)),
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_PrintAttachment", "Print Attachments"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading)
                                           }
                                   },
                                   new ListItem()
                                   {
                                           KOBind = MarkingCommand("OpenReportHistory"),
                                           Condition = KoUnwrap<MLTaskDetailsViewModel>(a => a.IsTaskWork),
                                           Children =
                                           {
                                                   new Label(title: NlsStringUIX.Translate("TaskOverview_ReportHistory", "Report"),
                                                           typographyStyle: TypographyUtility.TypographyStyle.Subheading)
                                           }
                                   }
                           }
        };
        
        // The task details sit in a collapsible panel that starts expanded (defaultCollapsed: false);
        // vPanel is the panel's only child.
        mainPanel.AddChild(new CollapsablePanel(
                new Label(title: NlsStringUIX.Translate("task_info", "Task Info"),
                        typographyStyle: TypographyUtility.TypographyStyle.Subheading),
                defaultCollapsed: false)
                           {
                                   // vPanel is the panel's only child, so collapsing the panel
                                   // hides every field and both map buttons together.
                                   Children = { vPanel }
                           }
        );
        
        // YAlignment End pushes the navigation list to the end of this container's vertical space,
        // which keeps it apart from the task fields above.
        mainPanel.AddChild(new VerticalPanel
                                   {
                                           YAlignment = LayoutAlignment.End,
                                            Children = { taskInfoPanel }
                                   }
        );
    }

    /// <summary>
    /// Returns the buttons placed in the wrapping horizontal row under the task fields. An override
    /// can return a different list, and an empty list leaves an empty row.
    /// </summary>
    protected virtual List<IElement> BuildMapButtons()
    {
        var buttons = new List<IElement>();
        
        // The first button is bound to MapCommand through Button.CommandProperty. It uses
        // LOBindMode.None, while the text fields above use OneWay with a transform.
        buttons.Add(new Button(NlsStringUIX.Translate("TaskDetails_Map", "MapCommand"), typographyStyle: TypographyUtility.TypographyStyle.Subheading)
        {
            Bindings = new List<LOUIXPropertyBind>()
            {
                LOUIXPropertyBind.From(Button.CommandProperty, NameOf<MLTaskDetailsViewModel>(x => x.MapCommand), LOBindMode.None)
            }
        });

        // The second button is bound to GoogleMapCommand in the same way. Because the row wraps,
        // the two buttons stack on narrow screens instead of overflowing.
        buttons.Add(new Button(NlsStringUIX.Translate("TaskDetails_GoogleMap", "GoogleMapCommand"), typographyStyle: TypographyUtility.TypographyStyle.Subheading)
        {
            Bindings = new List<LOUIXPropertyBind>()
            {
                LOUIXPropertyBind.From(Button.CommandProperty, NameOf<MLTaskDetailsViewModel>(x => x.GoogleMapCommand), LOBindMode.None)
            }
        });
        
        // Buttons are returned in insertion order, and the horizontal panel lays them out in that
        // order.
        return buttons;
    }
}

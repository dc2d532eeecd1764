/*
 * Builds the page for choosing a server address: a hoverable list bound to the view model's
 * Address collection, with one row per entry that shows its name above its address. Clicking a row
 * is bound to the root model's SelectedEntry, a method the dialog view model in this document
 * defines.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.KOBinding;

using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Elements.Base;

using MOT.ViewModel;

namespace MOT.ViewModel.Login
{
	public class MLChangeServerDialogView : BasePage
	{
		public const string HtmlViewConst = "/settings/ChangeServerAddressDialogView.html";

		public MLChangeServerDialogView() : base()
		{
		}

		public override string SetPageTitle()
		{
			return "UIX.MLChangeServerDialogView";
		}

        public override void SetJSFilePath()
        {
            this.AddJSFilePath("MOT.ViewModel.Login.MLChangeServerDialogView.js");
        }

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("ChangeServerAddressDialogView_Address_Selection", "Address Selection"), this.Html.Body);
		}

		protected override void Build(MainPanel mainPanel)
		{
            MainPanel mp = mainPanel;
            
            List list = new List(ListStyle.None, false);
            list.Hoverable = true;
            // Foreach repeats the list item below once for each element of the view model's
            // Address collection.
            list.KOBind = KOBuilder.Foreach("Address");
            {
                ListItem li = new ListItem();
                // Each row carries two conditions on its Address: it must be a valid value, and it
                // must contain "http".
                li.Conditions.Add(KOHelpers.IsValidValue<ServerAddress>(x => x.Address));
                li.Conditions.Add(KOHelpers.Contains<ServerAddress>(x=>x.Address, "http"));
                // Click goes to the root's SelectedEntry rather than to the row's own context;
                // each row gets an id of "address_" plus its zero-based index, e.g. address_0,
                // address_1.
                li.KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectedEntry"))
                    .AddAttr("id", "'address_'+$index()");
                {
                                                        
                    // Stacks the name label and the address text vertically with no gap between
                    // them.
                    VerticalPanel p = new VerticalPanel();
                    p.Gap = Gap.None;
                    p.Children.Add(new Label() { LabelKOBind = KOBuilder.Text("Name") });
                    p.Children.Add(new TextField() { KOBind = KOBuilder.Text("Address") });
                    
                    li.Children.Add(p);
                }

                list.Children.Add(li);
            }
            
            mp.AddChild(list);
		}
	} //end class MLChangeServerDialogView
} //end namespace MOT.ViewModel.Login

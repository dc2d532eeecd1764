/*
 * Page for a wait dialog titled "Please wait ...". It loads the wait-dialog script, builds no
 * header, and shows a single text field bound to the "message" value.
 */
using System;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using KOBuilder = EvviRel.AppBase.UIXView.KOBinding.KOBuilder;

// ReSharper disable ParameterHidesMember

namespace AppBase.X.UIX
{
	[Obsolete("suspended for the time being")]
	public class WaitDialogView: BasePage
	{
		public WaitDialogView()
		{
		}
		public override string SetPageTitle()
		{
			return "Please wait ...";
		}

		public override void SetJSFilePath()
		{
			this.AddJSFilePath("pages/wait-dialog.js");
		}

		protected override void BuildHeader()
		{
			// no header
		}

		protected override void Build(MainPanel mainPanel)
		{
			mainPanel.AddChild(new TextField()
			{
				KOBind = KOBuilder.Text("message", KOBindmodeType.none, null),
			});
		}
	}
}

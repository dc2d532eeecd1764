// Made from the resource files in Resources/ (layout/, values/, drawable/, raw/), as Android's build makes
// the resource designer class: ids are 0x7f, the type, then the entry, numbered per type in name order.
// img_logo keeps 0x7f070099 (2131165337), the number by which 010_EvveTraDroid reads it.
namespace _Microsoft.Android.Resource.Designer
{
	public partial class ResourceConstant
	{
		public partial class Drawable
		{
			public const int ic_action_person = 2131165184;
			public const int ic_drawer_holo_light = 2131165185;
			public const int ic_menu_reminder = 2131165186;
			public const int img_logo = 2131165337;
			public const int mail = 2131165187;
			public const int waiting = 2131165188;
		}
		public partial class Id
		{
			public const int cancelButton = 2131427328;
			public const int container = 2131427329;
			public const int content_frame = 2131427330;
			public const int dialog_content = 2131427331;
			public const int dialog_footermenubar = 2131427332;
			public const int drawer_layout = 2131427333;
			public const int firstRowTabletHeader = 2131427334;
			public const int left_drawer = 2131427335;
			public const int messageView = 2131427336;
			public const int notification_image = 2131427337;
			public const int notification_text = 2131427338;
			public const int notification_title = 2131427339;
			public const int panel_account_info = 2131427340;
			public const int queue_panel = 2131427341;
			public const int screenHeaderDivider = 2131427342;
			public const int screenHeaderImageView = 2131427343;
			public const int screenHeaderSubTitle = 2131427344;
			public const int screenHeaderTitle = 2131427345;
			public const int secondRowTabletHeader = 2131427346;
			public const int sub_title_phone = 2131427347;
			public const int SubTitleBarLayout = 2131427348;
			public const int title = 2131427349;
			public const int title_container = 2131427350;
			public const int title_phone = 2131427351;
			public const int title_tablet = 2131427352;
			public const int TitleBarLayout = 2131427353;
			public const int waitImage = 2131427354;
			public const int WebView = 2131427355;
		}
		public partial class Layout
		{
			public const int camera = 2131492864;
			public const int customized_phone_titlebar = 2131492865;
			public const int customized_titlebar = 2131492866;
			public const int customnotificationtext = 2131492867;
			public const int dialog = 2131492868;
			public const int droidWebView = 2131492869;
			public const int phonedesktop = 2131492870;
			public const int screenHeader = 2131492871;
			public const int waitdialog = 2131492872;
		}
		public partial class Raw
		{
			public const int defaultalarm = 2131689472;
			public const int defaultsound = 2131689473;
			public const int lowtonealarm = 2131689474;
		}
		public partial class String
		{
			public const int barcode = 2131755008;
		}
		public partial class Style
		{
			public const int CustomThemeDark = 2131820544;
		}
	}

	/// <summary>The designer class as a library sees it.</summary>
	public partial class Resource : ResourceConstant
	{
	}
}

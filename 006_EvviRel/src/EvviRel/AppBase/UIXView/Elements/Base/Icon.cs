/*
 * Wraps an IconType and translates it into a Font Awesome icon name for rendering. The instance
 * method defers to the static lookup, so callers without an Icon can map a type directly. An
 * optional tooltip is carried alongside. The lookup is a plain switch, several types share one
 * name, and anything unlisted falls back to a generic question icon.
 */
using EvviRel.AppBase.UIXView.Elements.Styles;
using AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents an Icon
	/// </summary>
	public class Icon : BaseElement, ITooltipable {
		/// <summary>
		/// Selects the glyph; changing it after construction changes what GetFontIconName returns.
		/// </summary>
		private IconType type;

		/// <summary>
		/// Type of icon representing an IconType
		/// </summary>
		public IconType Type { get => type; set => type = value; }

		/// <summary>
		/// Inside the EvviRel.AppBase namespace, a bare AppBase would resolve to EvviRel.AppBase.
		/// The global:: prefix points at the root AppBase namespace that holds Tooltip.
		/// </summary>
		private global::AppBase.UIXView.Elements.Base.Tooltip tooltip;

		public global::AppBase.UIXView.Elements.Base.Tooltip Tooltip { get => tooltip; set => tooltip = value; }

		/// <summary>
		/// An Icon has a type of icon, see IconType.
		/// Bind this element to an object to render an Icon.
		/// </summary>
		public Icon(IconType type) {
			Type = type;
		}

		/// <summary>
		/// Returns the FontAwesome-Name of the used icon
		/// </summary>
		public string GetFontIconName() {
			// Uses the current Type, so the result follows later changes to Type.
			return GetFontIconName(Type);
		}

		/// <summary>
		/// Returns the FontAwesome-Name of any given icon
		/// </summary>
		public static string GetFontIconName(IconType type) {
			// Names are returned without any prefix. For example, Mail gives "envelope".
			switch (type) {
				// Alert and CircleOK produce the same glyph.
				case IconType.Alert: return "check-circle";
				case IconType.Apps: return "cube";
				case IconType.Attachment: return "paperclip";
				case IconType.Attention: return "exclamation-circle";
				case IconType.Archive: return "archive";
				case IconType.Calendar: return "calendar";
				case IconType.Camera: return "camera";
				case IconType.Car: return "car";
				case IconType.Chat: return "comment";
				case IconType.Chevrondown: return "chevron-circle-down";
				case IconType.Chevronleft: return "chevron-circle-left";
				case IconType.Chevronright: return "chevron-circle-right";
				case IconType.Chevronup: return "chevron-circle-up";
				case IconType.CircleOK: return "check-circle";
				case IconType.Clock: return "clock";
				// Clock and Clock1 both map to "clock".
				case IconType.Clock1: return "clock";
				case IconType.Close: return "times";
				case IconType.CloseCircle: return "times-circle";
				case IconType.CloudOk: return "cloud-upload-alt";
				// CloudOk, CloudOff and CloudSync render identically, so their states cannot be
				// told apart by glyph alone.
				case IconType.CloudOff: return "cloud-upload-alt";
				case IconType.CloudSync: return "cloud-upload-alt";
				case IconType.CopyToClipboard: return "clipboard";
				case IconType.CopyTox: return "copy-alt";
				case IconType.Document: return "file";
				case IconType.Download: return "download";
				case IconType.Edit: return "edit";
				// Edit and Edit2 share "edit", and Expand and Minimize are distinguished only by
				// angle direction.
				case IconType.Edit2: return "edit";
				case IconType.Exchange: return "exchange-alt";
				case IconType.Expand: return "angle-down";
				case IconType.ExpandAll: return "expand-alt";
				// ExpandAll and ExpandFull give the same name.
				case IconType.ExpandFull: return "expand-alt";
				case IconType.File: return "file-invoice";
				case IconType.File2: return "copy";
				case IconType.FilePdf: return "file-pdf";
				case IconType.Filter: return "filter";
				case IconType.Flash: return "bolt";
				case IconType.Info: return "info";
				case IconType.Layers: return "layer-group";
				case IconType.Like: return "thumbs-up";
				case IconType.Link: return "link";
				case IconType.LinkExternal: return "external-link-alt";
				case IconType.List: return "list-ol";
				case IconType.ListBullet: return "list-ul";
				case IconType.Login: return "sign-in-alt";
				case IconType.Location: return "map-marker-alt";
				case IconType.Logout: return "sign-out-alt";
				case IconType.Mail: return "envelope";
				case IconType.Map: return "map";
				case IconType.Menu: return "bars";
				case IconType.Mic: return "microphone";
				case IconType.Minimize: return "angle-up";
				case IconType.More: return "ellipsis-v";
				case IconType.Package: return "box";
				case IconType.Pause: return "pause";
				case IconType.Phone: return "phone";
				case IconType.Picture: return "image";
				case IconType.Pin: return "map-pin";
				case IconType.Play: return "play";
				case IconType.PlusCircle: return "plus-circle";
				case IconType.Police: return "shield-alt";
				// Position repeats Location's marker.
				case IconType.Position: return "map-marker-alt";
				case IconType.Radar: return "wifi";
				case IconType.Refresh: return "sync";
				case IconType.Search: return "search";
				case IconType.Scan: return "qrcode";
				case IconType.Settings: return "cog";
				case IconType.Setting2: return "sliders-h";
				// Sync and Refresh both give "sync".
				case IconType.Sync: return "sync";
				case IconType.Spin: return "spinner";
				case IconType.SortAsc: return "sort-up";
				case IconType.Star: return "star";
				// StarEmpty returns the same name as Star, so an empty star is not distinguished
				// here.
				case IconType.StarEmpty: return "star";
				case IconType.SteeringWheel: return "steering-wheel";
				case IconType.Stop: return "stop";
				case IconType.Trash: return "trash";
				case IconType.Truck: return "truck";
				case IconType.User: return "user";
				case IconType.Users: return "users";
				case IconType.Visible: return "eye";
				case IconType.VisibleOff: return "eye-slash";
				case IconType.Warning: return "exclamation-triangle";
				case IconType.Window: return "window-maximize";
				case IconType.Workspace: return "window-restore";
				// Any IconType not listed above, including members added to the enum later,
				// renders as "question".
				default: return "question";
			}
		}
	}
}

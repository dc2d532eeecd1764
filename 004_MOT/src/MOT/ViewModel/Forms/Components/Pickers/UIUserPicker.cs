/*
 * Lets the user choose a user from a list and keeps that user's Id as the field value. GetUsers
 * reuses the list cached in TempEntityStorage under Key only when it was stored for the same form
 * id; otherwise it fetches the list from the form factory. Either way, it stores the list again.
 * OnPick loads the list in the background and then opens UserPickerVM's web view, whose SelectUser
 * hands the chosen user back to UserSelected.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Task;
using MOT.Storage;

namespace MOT.ViewModel.Forms.Components.Pickers {
    public class UIUserPicker : UIEntityPicker {
        public const string Key = "UIUserPicker";
        public const string Descriptior = "UserIdByNameDescriptor";

		List<IQrNttPickerUser> UserList;


		/// <summary>
		/// Shows the first and last name of the user whose Id equals the value, and a value that is
		/// not an integer is read as -1; it returns "--" when the list is empty or no user matches.
		/// </summary>
		protected override string _toReadableStr() {
			string InvalidString = "--";
			if (UserList.IsNullOrEmpty()) {
				return InvalidString;
			}
			int userId = -1;
			if (!int.TryParse(this.Value?.ToString() ?? "", out userId)) {
				userId = -1;
			}

			var user = UserList.FirstOrDefault(u => u.Id == userId);
			if (user != null)
				return user.FirstName + " " + user.LastName;
			return InvalidString;
		}
		protected override void OnPick() {
			var evHnd = new EvviRel.AppBase.MEventHandler() {
				OnEventBackground = (ev, parameters) => {
					GetUsers();
					return EvviRel.AppBase.EventResult.OK(null);
				},
				OnEventPost = (ev, parameters) => {
					UserPickerVM context = new UserPickerVM(UserList, UserSelected);
					// An existing picker screen is unwound to its marker and dropped before a new
					// one is pushed, so only one picker is on the stack.
					if(EvviRel.AppBase.X.XApplication.Instance.HasScreenByStackMarker(context.Html)) {
						EvviRel.AppBase.X.XApplication.Instance.BackToPreviousMarker(context.Html);
						EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
					}
					var screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(context.Html, context, context.Html);
					EvviRel.AppBase.X.XApplication.Instance.NavigateTo(screen, EvviRel.AppBase.Gui.NavigationType.Back);
				}
			};
			EvviRel.AppBase.MApplication.Instance.Platform.ExecuteEvent(evHnd);
		}
		/// <summary>
		/// Loading the list at init lets the readable text resolve names before any pick.
		/// </summary>
		public override void Init(FormContext ctx) {
			base.Init(ctx);
			GetUsers();
		}
		private void GetUsers() {
			var storageUserList = MOT.Storage.TempEntityStorage.Get<UserPickerEntity>(Key, null);
			// When the current form id is null, comparing it with the cached int id gives false,
			// so the list is fetched again and cached under id -1.
			UserList = storageUserList != null && storageUserList.FormId == Form.FormInstance.FormId ? storageUserList.UserList : MLApplication.MLInstance.FormFactory.GetUserList();
			
			new TempEntityStorage().Store(Key, new UserPickerEntity { UserList = UserList, FormId = Form.FormInstance.FormId.HasValue ? Form.FormInstance.FormId.Value : -1 });
		}
		private void UserSelected(IQrNttPickerUser obj) {
			// The value is set at once, while going back and the ReadablePickedValue notification
			// are posted to the UI thread.
			Value = obj.Id;
			MLApplication.MLInstance.PostponeExecuteInUI(() => {
				EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
				OnPropertyChanged("ReadablePickedValue");
			});
		}
		public interface IQrNttPickerUser {
			int Id { get; }
			string FirstName { get; }
			string LastName { get; }
			string UserName { get; }
		}
	}
	public class UserPickerEntity {
		public int FormId {get;set; }
		public List<UIUserPicker.IQrNttPickerUser> UserList { get; set; }
	}
	public class UserPickerVM : EvviRel.AppBase.X.XViewModel {
		public string Html { get { return "/forms/pickers/UserPicker.html"; } }

		public List<UIUserPicker.IQrNttPickerUser> UserList { get; private set; }

		public UserPickerVM(List<UIUserPicker.IQrNttPickerUser> UserList, System.Action<UIUserPicker.IQrNttPickerUser> CallBack) {
			this.UserList = UserList;
			this.callBack = CallBack;
		}
		private System.Action<UIUserPicker.IQrNttPickerUser> callBack;

		public void SelectUser(int id) {
			if (callBack != null) {
				callBack(UserList?.FirstOrDefault(u => u.Id == id));
			}
		}
	}
}

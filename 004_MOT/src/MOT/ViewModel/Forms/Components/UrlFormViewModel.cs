/*
 * View model for the in-app URL web view; it adds no menu commands.
 */
using EvviRel.AppBase.X;

namespace MOT.ViewModel.Forms.Components {
	public class UrlFormViewModel : XViewModel {
		public override void AssignMenuCommands(XScreen xcs) {
			//nothing
		}
	}
}

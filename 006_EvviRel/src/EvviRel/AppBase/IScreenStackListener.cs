using System.Collections.Generic;
using EvviRel.AppBase.X;

namespace EvviRel.AppBase
{
	/// <summary>
	/// IScreenStack listener. All changes on screen stack can
	/// be listed on this listener.
	/// </summary>
	public interface IScreenStackListener
	{
		/// <summary>
		/// Occurs a listener is detaching from a screen stack.
		/// </summary>
		/// <param name = "stack">Detaching stack.</param>
		void Detach(ScreenStack stack);

		/// <summary>
		/// Occurs a listener is attaching at a screen stack.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		void Attach(ScreenStack stack);

		/// <summary>
		/// Occurs after a menu is added to a screen stack.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		/// <param name = "menu">Menu.</param>
		void MenuAdded(ScreenStack stack, IXMenuScreen menu);

		/// <summary>
		/// Occurs after a menu is remove from the screen stack.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		void MenuRemoved(ScreenStack stack);

		/// <summary>
		/// Occurs after a screen is added on a screen stack.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		/// <param name = "screens">Screens.</param>
		void ScreenAdded(ScreenStack stack, List<XScreen> screens);

		/// <summary>
		/// Occurs after a screen is removed from the stack.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		/// <param name = "screens">Screens.</param>
		void ScreenRemoved(ScreenStack stack, List<XScreen> screens);

		/// <summary>
		/// Occurs after a content of the visible screen is changed.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		void ContentChanged(ScreenStack stack);

		/// <summary>
		/// Occurs after a dialog is shown of the visible screen is changed.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		void ShowDialog(ScreenStack stack, XDialog dlg);

		/// <summary>
		/// Occurs after a dialog is close of the visible screen is changed.
		/// </summary>
		/// <param name = "stack">Stack.</param>
		void CloseDialog(ScreenStack stack, XDialog dlg);

		/// <summary>
		/// Occurs after a stack has been cleaned
		/// </summary>
		/// <param name = "stack">Stack.</param>
		void Invalidated(ScreenStack stack);
	}
}

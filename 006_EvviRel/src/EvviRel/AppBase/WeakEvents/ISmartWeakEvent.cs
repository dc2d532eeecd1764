using System;

namespace EvviRel.AppBase.WeakEvents
{
	/// <summary>
	/// This is a sort of delegate which knows how to hanle the
	/// execution of classes which are not executing on the UI Thread.
	/// 
	/// If this is the case, you can execute an alternative method
	/// based on an enum set by implementing classes
	/// </summary>
	public interface ISmartWeakEvent
	{
		/// <summary>
		/// onlyInUi is given on each call rather than fixed when the event is created.
		/// </summary>
		void Raise(Object sender, EventArgs e, bool onlyInUi);
	}

}

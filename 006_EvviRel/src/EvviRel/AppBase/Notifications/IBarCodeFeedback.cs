using System;

namespace EvviRel.AppBase.Notifications
{
	/// <summary>
	/// Exposed as IPlatform.BarcodeFeedback and handed to each ContinuousBarcodeScan callback.
	/// </summary>
	public interface IBarCodeFeedback
	{
		/// <summary>
		/// Show a feedback message to the user
		/// </summary>
		void ShowMessage(String msg);

		/// <summary>
		/// Play success scan sounds and stuff
		/// </summary>
		void PlayFound();

		/// <summary>
		/// Play failed scan sounds and stuff
		/// </summary>
		void PlayNotFound();
	}

}

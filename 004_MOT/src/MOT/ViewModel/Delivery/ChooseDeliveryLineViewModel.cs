/*
 * Lets the user pick one delivery line from a given list: the chosen line is passed to the
 * caller's callback and the app then returns to the previous screen.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Warehousing.Delivery;

namespace MOT.ViewModel.Delivery
{
	public class ChooseDeliveryLineViewModel : XViewModel
	{
		private readonly System.Action<MDeliveryLine> _callback;

		public List<MDeliveryLine> DeliveryLines { get; set; }

		public ChooseDeliveryLineViewModel(List<MDeliveryLine> deliveryLines, System.Action<MDeliveryLine> callback)
		{
			_callback = callback;
			DeliveryLines = deliveryLines;
		}

		public void SetSelectedDeliveryLine(int id)
		{
			// Single throws unless exactly one line has this id. The callback runs before
			// navigating back, so the caller gets the line while its screen is still being
			// restored.
			_callback.Invoke(DeliveryLines.Single(dl => dl.Id == id));
			XApplication.Instance.BackToPreviousScreen();
		}
	}
}

/*
 * Event data carrying a barcode event's type and message text.
 */
using System;

namespace MOT.ViewModel.InventoryCounting
{
    public class BarcodeEvent : EventArgs
    {
        public BarcodeEventType EventType { get; set; }

        public string Message { get; set; }
    }
}

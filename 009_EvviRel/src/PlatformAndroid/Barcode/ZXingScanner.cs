using ZXing.Mobile;

namespace EvviRel.PlatformAndroid.Barcode
{
	/// <summary>Scans with the device camera through ZXing.Net.Mobile's scanner.</summary>
	public class ZXingScanner : IBarcodeScanner
	{
		public async void ScanBarcode(ScannerResultHandler handler, bool continuous = false)
		{
			var scanner = new MobileBarcodeScanner();
			if (continuous)
			{
				scanner.ScanContinuously(result => handler.Handle(result.Text));
				return;
			}
			var scan = await scanner.Scan();
			// No result when the user leaves the scanner or the camera cannot be opened.
			if (scan != null)
				handler.Handle(scan.Text);
		}
	}
}

namespace EvviRel.PlatformAndroid.Barcode
{
	/// <summary>Scans barcodes and hands each scan to the handler; continuous keeps scanning after a result.</summary>
	public interface IBarcodeScanner
	{
		void ScanBarcode(ScannerResultHandler handler, bool continuous = false);
	}
}

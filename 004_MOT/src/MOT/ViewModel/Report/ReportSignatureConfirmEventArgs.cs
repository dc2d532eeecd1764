/*
 * Signature confirmation arguments that also carry a Pending flag.
 */
namespace MOT.ViewModel.Report
{
	public class ReportSignatureConfirmEventArgs : SignatureConfirmEventArgs
	{
		public bool Pending { get; set; }
	}
}

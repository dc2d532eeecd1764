/*
 * Dialog buttons, their results and message kinds, as ShowMessageAsync and ShowMessage use them.
 */
namespace EvviRel.AppBase
{
	public enum MessageButton { mbOk, mbYes, mbNo, mbCancel };

	public enum MessageResult { cmrPositive, cmrNegative, cmrCanceled };

	public enum MessageType { Info, Error, Warn }
}

/*
 * Callback type that takes no arguments and returns no value.
 */
namespace EvviRel.AppBase.Proxy
{
	public delegate void ConfirmBack();
}

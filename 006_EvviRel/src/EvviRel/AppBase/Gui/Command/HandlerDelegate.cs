/*
 * Callback type that receives a single untyped user data object.
 */
namespace EvviRel.AppBase.Gui.Command
{
	public delegate void HandlerDelegate(object userData);
}

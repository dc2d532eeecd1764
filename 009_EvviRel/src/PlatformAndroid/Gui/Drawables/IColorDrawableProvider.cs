/*
 * Exposes a settable background color, which drawables cast to int to build an Android Color.
 */
namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public interface IColorDrawableProvider
    {
        uint BackgroundColor { get; set; }
    }
}

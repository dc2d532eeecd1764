/*
 * Adds a border color and a stroke width to the background color.
 */
namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public interface IBorderDrawableColorProvider : IColorDrawableProvider
    {
        uint BorderColor { get; set; }

        int BorderWidth { get; set; }
    }
}

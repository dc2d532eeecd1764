/*
 * Picks among three border drawables by view state: the plain provider, one with a fixed border
 * color for focus, and one with a fixed background for press.
 */
using System;
using Android.Graphics.Drawables;

namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public class StateBorderColorDrawable : StateListDrawable
    {
        private int[] normal = { -Android.Resource.Attribute.StateFocused, -Android.Resource.Attribute.StatePressed };
        private int[] focused = { Android.Resource.Attribute.StateFocused };
        private int[] pressed = { Android.Resource.Attribute.StatePressed };

        private BorderDrawable bdNormal, bdFocused, bdPressed;

        public StateBorderColorDrawable(IBorderDrawableColorProvider  state)
        {
            bdNormal = new BorderDrawable(state);

            bdFocused = new BorderDrawable(new BorderColorOverlay(state, 0xFFFF8000));
            bdPressed = new BorderDrawable(new BackgroundColorOverlay(state, 0x7F00FF00));

            // Entries are matched in order, so a view that is both focused and pressed fails the
            // normal entry and gets the focused one.
            AddState(this.normal, bdNormal);
            AddState(this.focused, bdFocused);
            AddState(this.pressed, bdPressed);
        }
    }
}

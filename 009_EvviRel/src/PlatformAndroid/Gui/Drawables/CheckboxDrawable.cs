/*
 * Builds a checkbox state list that shows the platform's unchecked box when the checked state is
 * absent and its checked box when it is present.
 */
using System;

using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;

namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    public class CheckboxDrawable : StateListDrawable
    {
        /// <summary>
        /// Negating the attribute id makes this entry match only when the view is not checked.
        /// </summary>
        private int[] pressed = new int[] { Android.Resource.Attribute.StateChecked * -1 };
        private int[] selected = new int[] { Android.Resource.Attribute.StateChecked };

        public CheckboxDrawable(Context ctx)
        {
            Drawable d;

            var d1 = ContextCompat.GetDrawable(ctx, Android.Resource.Drawable.CheckboxOffBackground);

            d = ContextCompat.GetDrawable(ctx, Android.Resource.Drawable.CheckboxOnBackground);
            AddState(this.pressed, d1);
            AddState(this.selected, d);
        }
    }
}

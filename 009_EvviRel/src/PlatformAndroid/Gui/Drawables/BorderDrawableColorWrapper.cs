/*
 * Two decorators over a border color provider, each overriding one color with a value of its own
 * while forwarding the other color and the width to the wrapped provider. Setting a forwarded
 * property writes through to that provider and so changes every drawable sharing it.
 */
namespace EvviRel.PlatformAndroid.Gui.Drawables
{
    internal class BorderColorOverlay : IBorderDrawableColorProvider, IColorDrawableProvider
    {
        private uint _borderColor;
        private IBorderDrawableColorProvider _orig;

        public uint BorderColor
        {
            get => _borderColor;
            set
            {
                _borderColor = value;
            }
        }

        /// <summary>
        /// The second argument is stored as the border color; background color and width come from
        /// orig.
        /// </summary>
        public BorderColorOverlay(IBorderDrawableColorProvider orig, uint bg)
        {
            this.BorderColor = bg;
            this._orig = orig;
        }

        public uint BackgroundColor
        {
            get => _orig.BackgroundColor;
            set
            {
                _orig.BackgroundColor = value;
            }
        }

        public int BorderWidth
        {
            get => _orig.BorderWidth;
            set
            {
                _orig.BorderWidth = value;
            }
        }
    }

    internal class BackgroundColorOverlay : IBorderDrawableColorProvider, IColorDrawableProvider
    {
        private uint _backgroundColor;
        private IBorderDrawableColorProvider _orig;

        public uint BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
            }
        }

        /// <summary>
        /// The second argument is stored as the background color; border color and width come from
        /// orig.
        /// </summary>
        public BackgroundColorOverlay(IBorderDrawableColorProvider orig, uint r)
        {
            this.BackgroundColor = r;
            this._orig = orig;
        }

        public uint BorderColor
        {
            get => _orig.BorderColor;
            set
            {
                _orig.BorderColor = value;
            }
        }

        public int BorderWidth
        {
            get => _orig.BorderWidth;
            set
            {
                _orig.BorderWidth = value;
            }
        }
    }
}

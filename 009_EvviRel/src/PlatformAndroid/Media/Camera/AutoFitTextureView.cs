using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace EvviRel.PlatformAndroid.Media.Camera
{
    /// <summary>
    /// A TextureView that keeps its measured size at the aspect ratio set through SetAspectRatio.
    /// </summary>
    public class AutoFitTextureView : TextureView
    {
        private int mRatioWidth = 0;
        private int mRatioHeight = 0;

        public AutoFitTextureView(Context context) : this(context, null) { }

        public AutoFitTextureView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public AutoFitTextureView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        /**
     * Sets the aspect ratio for this view. The size of the view will be measured based on the ratio
     * calculated from the parameters. Note that the actual sizes of parameters don't matter, that
     * is, calling setAspectRatio(2, 3) and setAspectRatio(4, 6) make the same result.
     *
     * @param width  Relative horizontal size
     * @param height Relative vertical size
     */
        public void SetAspectRatio(int width, int height)
        {
            // A zero is allowed here, and it switches the ratio off in OnMeasure.
            if (width < 0 || height < 0)
            {
                throw new Exception("Size cannot be negative.");
            }
            mRatioWidth = width;
            mRatioHeight = height;
            // RequestLayout makes the new ratio take effect on the next measure pass.
            RequestLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            int height = MeasureSpec.GetSize(heightMeasureSpec);
            // With no ratio set, the view takes the full size it is offered.
            if (0 == mRatioWidth || 0 == mRatioHeight)
            {
                SetMeasuredDimension(width, height);
            }
            else
            {
                // The view fits inside the offered box. For a 1080x1920 box with a 3:4 ratio, 1080
                // < 1920*3/4 = 1440, so the result is 1080x1440.
                if (width < height * mRatioWidth / mRatioHeight)
                {
                    // Integer division rounds down, so a side may come out one pixel short of the
                    // exact ratio.
                    SetMeasuredDimension(width, width * mRatioHeight / mRatioWidth);
                }
                else
                {
                    SetMeasuredDimension(height * mRatioWidth / mRatioHeight, height);
                }
            }
        }
    }
}

/*
 * A header control that inflates the screenHeader layout into itself and exposes its image, title
 * and subtitle. The constructor must inflate before looking up child views, because the lookups
 * search this frame layout's own children. Title and SubTitle read and write straight through to
 * the inflated text views, and the Set methods are method-style wrappers over those same
 * properties.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

namespace EvviRel.PlatformAndroid.Controls
{
    public class ScreenHeader : global::Android.Widget.FrameLayout
    {
        private ImageView screenHeaderImageView;
        private TextView screenHeaderTitle;
        public View screenHeaderDivider;
        private TextView screenHeaderSubTitle;




        /// <summary>
        /// The constructor assigns the divider through this private property, which stores into the
        /// public field.
        /// </summary>
        private View ScreenHeaderDivider { get => screenHeaderDivider; set => screenHeaderDivider = value; }

        public ScreenHeader(Context ctx, IAttributeSet att) : base(ctx, att)
        {
            // Passing true attaches the inflated views to this frame layout, which is what lets
            // the base.FindViewById calls below find them.
            LayoutInflater.From(ctx).Inflate(Resource.Layout.screenHeader, this, true);

            screenHeaderImageView = (ImageView)base.FindViewById(Resource.Id.screenHeaderImageView);
            screenHeaderTitle = (TextView)base.FindViewById(Resource.Id.screenHeaderTitle);
            ScreenHeaderDivider = base.FindViewById(Resource.Id.screenHeaderDivider);
            screenHeaderSubTitle = (TextView)base.FindViewById(Resource.Id.screenHeaderSubTitle);

        }
        public void SetImageResource(int resourceid)
        {
            screenHeaderImageView.SetImageResource(resourceid);
        }

        /// <summary>
        /// No copy of the text is kept, so the getter always reflects what the TextView currently
        /// shows.
        /// </summary>
        public string Title
        {
            get
            {
                return screenHeaderTitle.Text;
            }
            set
            {
                screenHeaderTitle.Text = value;
            }
        }

        /// <summary>
        /// Delegates to the Title setter so both routes share one code path.
        /// </summary>
        public void SetTitle(string value)
        {
            this.Title = value;
        }

        public string SubTitle
        {
            get
            {
                return screenHeaderSubTitle.Text;
            }
            set
            {
                screenHeaderSubTitle.Text = value;
            }
        }

        public void SetSubTitle(string value)
        {
            this.SubTitle = value;
        }


    }
}

/*
 * Drawer layout that, while its left drawer is open, sorts each touch gesture into horizontal or
 * vertical once it moves past the system touch slop, and decides from that whether to intercept
 * it. Down records the start point and clears both direction flags, and Move and Up then compare
 * against the last recorded point. Each gesture locks in at most one direction, because each check
 * is skipped once the other direction has been set. When the drawer is closed, DrawerLayout
 * decides interception on its own.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.DrawerLayout.Widget;

namespace EvviRel.PlatformAndroid.Skin
{
    public class CustomDrawerLayout : DrawerLayout
    {
        private ViewConfiguration viewConfiguration;          // tracks the sliding motions in the x and y coordinate, to decide whether to intercept the touch event passed to the child view

        private float lastY;

        private float downY;

        private float lastX;

        private float downX;

        private bool draggingHorizontally;

        private bool draggingVertically;

        public CustomDrawerLayout(Context context, IAttributeSet attrs) :
          base(context, attrs)
        {
            this.viewConfiguration = ViewConfiguration.Get(context);
        }

        public CustomDrawerLayout(Context context) :
          base(context)
        {
            this.viewConfiguration = ViewConfiguration.Get(context);
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            return base.DispatchTouchEvent(ev);
        }

        public bool IsDrawerOpen()
        {
            return base.IsDrawerOpen((int)GravityFlags.Left);
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Only the left-gravity drawer is checked.
            if (!IsDrawerOpen())
            {
                return base.OnInterceptTouchEvent(ev);
            }

            switch (ev.Action)
            {
                // A new gesture resets the origin, the reference point for slop checks and both
                // direction flags.
                case MotionEventActions.Down:
                    this.downY = this.lastY = ev.GetY();
                    this.downX = this.lastX = ev.GetX();
                    this.draggingHorizontally = false;
                    this.draggingVertically = false;
                    break;
                case MotionEventActions.Move:
                {
                    float y = ev.GetY();
                    float x = ev.GetX();
                    // lastX only advances when the slop is exceeded, so the distance is measured
                    // from the last qualifying step, not from the previous event. Example: with a
                    // slop of 8 px, moving from x=100 to x=110 gives 10 > 8, which sets horizontal
                    // dragging and moves lastX to 110.
                    float totalMoveX = Math.Abs(x - this.lastX);

                    if (!this.draggingVertically && totalMoveX > this.viewConfiguration.ScaledTouchSlop && totalMoveX >= 1f)
                    {
                        this.lastX = x;
                        this.draggingHorizontally = true;
                    }

                    float totalMoveY = Math.Abs(y - this.lastY);

                    if (!this.draggingHorizontally && totalMoveY > this.viewConfiguration.ScaledTouchSlop && totalMoveY >= 1f)
                    {
                        this.lastY = y;
                        this.draggingVertically = true;
                    }

                    if (this.draggingHorizontally)
                    {
                        // The event's y is pinned to where the gesture started, and returning true
                        // hands the gesture to the drawer as purely horizontal motion.
                        ev.SetLocation(this.lastX, this.downY);

                        return true;
                    }
                    if (this.draggingVertically)
                    {
                        // Returning false leaves the event with the child, with x pinned to the
                        // down position so that it sees only vertical movement.
                        ev.SetLocation(this.downX, this.lastY);

                        return false;
                    }
                    break;
                }
                // Up repeats the classification so that a final step past the slop still counts,
                // but only a horizontal gesture is intercepted here.
                case MotionEventActions.Up:
                {
                    float y = ev.GetY();
                    float x = ev.GetX();
                    float totalMoveX = Math.Abs(x - this.lastX);

                    if (!this.draggingVertically && totalMoveX > this.viewConfiguration.ScaledTouchSlop && totalMoveX >= 1f)
                    {
                        this.lastX = x;
                        this.draggingHorizontally = true;
                    }

                    float totalMoveY = Math.Abs(y - this.lastY);

                    if (!this.draggingHorizontally && totalMoveY > this.viewConfiguration.ScaledTouchSlop && totalMoveY >= 1f)
                    {
                        this.lastY = y;
                        this.draggingVertically = true;
                    }

                    if (this.draggingHorizontally)
                    {
                        return true;
                    }
                    break;
                }
            }

            // Down, Cancel, undecided Move events and Up events not classified as horizontal fall
            // through to DrawerLayout's default.
            return base.OnInterceptTouchEvent(ev);
        }
    }
}

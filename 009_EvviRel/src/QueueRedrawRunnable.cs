/*
 * When run, invalidates the skin's queue drawable on its queue panel so that it is redrawn.
 */
using EvviRel.PlatformAndroid;

internal class QueueRedrawRunnable : Java.Lang.Object, Java.Lang.IRunnable
{
    public void Run()
    {
        MainActivity.Instance.AApplication.Skin.queuePanel.InvalidateDrawable(MainActivity.Instance.AApplication.Skin.queueDrawable);
    }
}

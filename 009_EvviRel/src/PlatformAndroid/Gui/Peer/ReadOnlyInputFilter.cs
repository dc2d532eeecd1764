/*
 * An Android text input filter that rejects every edit made to the field.
 */
using System;
using Android.Text;
using Java.Lang;

namespace EvviRel.PlatformAndroid.Gui.Peer
{
    [System.Obsolete("Not used")]
    public class ReadOnlyInputFilter : Java.Lang.Object, IInputFilter
    {
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // Returning the replaced slice of dest restores deleted characters and, for an insert
            // where dstart equals dend, inserts nothing.
            return dest.SubSequenceFormatted(dstart, dend);
        }
    }
}

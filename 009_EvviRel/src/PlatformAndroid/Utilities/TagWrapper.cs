/*
 * Wraps any managed object in a Java.Lang.Object so it can be stored where Android expects a Java
 * object.
 */
namespace EvviRel.PlatformAndroid.Utilities
{
    public class TagWrapper : Java.Lang.Object
    {
        public object tag;
    }
}

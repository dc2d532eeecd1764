/*
 * Holds one static, settable integer for the notification drawable, shared across the whole
 * process.
 */
namespace EvviRel.PlatformAndroid
{
    public class ADrawables
    {
        public static int Notification { get; set; }
    }
}

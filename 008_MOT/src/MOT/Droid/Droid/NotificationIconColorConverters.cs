using Resource = EvviRel.PlatformAndroid.Resource;

namespace MOT.Droid.Droid
{
    /// <summary>
    /// Drawable of the status bar notification for the active task's status (MTask.Status). The
    /// resources hold one task icon, not one per status colour, so every status gets it.
    /// </summary>
    public class NotificationTaskStatusIconColorConverter
    {
        public int Convert(int status)
        {
            return Resource.Drawable.ic_menu_reminder;
        }
    }

    /// <summary>
    /// Drawable of the status bar notification for the resource status (ResourceModel.Status).
    /// The resources hold one person icon, not one per status colour, so every status gets it.
    /// </summary>
    public class NotificationResourceStatusIconColorConverter
    {
        public int Convert(int status)
        {
            return Resource.Drawable.ic_action_person;
        }
    }
}

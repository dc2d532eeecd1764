/*
 * Responds to a new-task notification by stopping a repeating alarm when the active task has
 * Support set, then opening the active task.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Notifications;
using System;
using System.Collections.Generic;

namespace MOT
{
    public class NewTaskNotificationHandler : INotificationHandler
    {
        public const String Key = "NEW_TASK_NOTIFICATION_HND";
        public const String IconKey = "NEW_TASK_NOTIFICATION";

        public string HandlerKey { get => Key; }

        public void OnHandleNotification(int eventId, Dictionary<string, object> extras)
        {
            // If the application, model, task model or active task is missing, the chain yields
            // null rather than throwing, so the alarm stop is skipped.
            if (MLApplication.MLInstance?.MOTModel?.TaskModel?.ActiveTask?.Support == true)
                MApplication.Instance.Platform.AudioManager.StopAlarmRepeat();

            MLApplication.MLInstance.OpenActiveTask(null);
        }
    }
}

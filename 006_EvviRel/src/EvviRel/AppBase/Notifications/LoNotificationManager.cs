/*
 * Routes notifications between the app and the platform through one process-wide instance. Add and
 * remove requests are checked first: Extra must hold a string under Notification.KEY and some
 * value under Notification.ID, or the request is dropped. Valid requests go to
 * MApplication.Instance.Platform. Handlers are registered under their HandlerKey.
 * HandleNotification runs the same check, then picks a handler by the notification's Key property
 * and passes it the Id and the whole Extra dictionary.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.Notifications;

public class LoNotificationManager
{
    public static LoNotificationManager Instance { get; private set; }

    /// <summary>
    /// The static constructor runs once, before first use, and the constructor is private, so
    /// Instance is the only object of this type.
    /// </summary>
    static LoNotificationManager()
    {
        Instance=new LoNotificationManager();
    }


    /// <summary>
    /// Holds at most one handler per HandlerKey.
    /// </summary>
    private readonly Dictionary<object, INotificationHandler> notificationHandlers =
        new Dictionary<object, INotificationHandler>();

    private LoNotificationManager()
    {
    }

    public void AddNotification(Notification notification)
    {
        if (!isValidNotification(notification)) return;

        MApplication.Instance.Platform.AddNotification(notification);
    }
    public void RemoveNotification(Notification notification)
    {
        if (!isValidNotification(notification)) return;

        MApplication.Instance.Platform.RemoveNotification(notification);
    }
    /// <summary>
    /// This overload skips validation and passes key and id straight to the platform.
    /// </summary>
    public void RemoveNotification(string key, int id)
    {
        MApplication.Instance.Platform.RemoveNotification(key,id);
    }
    public void RemoveNotifications()
    {
        MApplication.Instance.Platform.RemoveNotifications();
    }
    public void ClearNotificationManagers()
    {
        notificationHandlers.Clear();
    }
    

    /// <summary>
    /// Method to register a NotificationHandler using its HandlerKey as the key
    /// </summary>
    public void RegisterNotificationHandler<T>(T handler) where T : INotificationHandler
    {
        var key = handler.HandlerKey;
        // A duplicate key throws instead of replacing the existing handler.
        if (notificationHandlers.ContainsKey(key))
        {
            throw new ArgumentException($"NOTIFICATION ALREADY IN KEYSTORE {key}"); //key exists
        }
        
        notificationHandlers.Add(key, handler);
    }

    /// <summary>
    /// Method to un register a NotificationHandler using its HandlerKey as the key
    /// </summary>
    public void UnRegisterNotificationHandler<T>(T handler) where T : INotificationHandler
    {
        var key = handler.HandlerKey;
        // Removal matches the key only, so any handler registered under the same HandlerKey is
        // removed; an unknown key does nothing.
        if (notificationHandlers.ContainsKey(key))
        {
            notificationHandlers.Remove(key);
        }
        
    }

    private bool isValidNotification(global::EvviRel.AppBase.Notifications.Notification notification)
    {
        object key=null;
        // Validity is judged by the Extra entries, not the Key or Id properties, and the ID entry
        // may be of any type.
        if (!notification.Extra.TryGetValue(Notification.KEY,out key)) return false;
        if (!(key is string)) return false;

        object id=null;
        if (!notification.Extra.TryGetValue(Notification.ID,out id)) return false;

        return true;
    }

    public void HandleNotification(global::EvviRel.AppBase.Notifications.Notification notification)
    {
        if (!isValidNotification(notification)) return;

        INotificationHandler notificationHandler;
        // The lookup uses the Key property, which can differ from the KEY entry in Extra; with no
        // matching handler the notification is ignored.
        if (!notificationHandlers.TryGetValue(notification.Key,out notificationHandler)) return;

        var id = notification.Id;
        notificationHandler.OnHandleNotification(id,notification.Extra);
    }
}

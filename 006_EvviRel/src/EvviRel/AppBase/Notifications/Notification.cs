/*
 * Describes one notification: key, id, title, content, an insistent flag and an icon resource key,
 * plus an Extra dictionary. Extra carries the key and id under the KEY and ID entry names, so a
 * notification can be rebuilt from that dictionary alone.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.Notifications;

public class Notification
{
    /// <summary>
    /// LoNotificationManager looks up these entry names in Extra when it validates a notification.
    /// </summary>
    public static readonly string KEY = "NOTIFICATION_KEY";
    public static readonly string ID = "NOTIFICATION_ID";
    public const string NOTIFICATION_MAIL = "Mail";
    public const string NOTIFICATION_REMINDER = "Reminder";

    private Dictionary<string, Object> extra;
    private string key;
    private int id;
    private string title;
    private string content;
    private bool insistent;
    private string iconResourceKey;

    public Notification(string key, int id)
    {
        this.Key = key;
        this.Id = id;
        // Key and id are copied into Extra so validation passes; a null key still fails, because
        // null is not a string.
        var extra = new Dictionary<string, object>
            {{ KEY, key },
              { ID, id }
            };
        this.Extra = extra;
    }

    /// <summary>
    /// The dictionary is stored as given, not copied. A missing KEY leaves Key null, a missing ID
    /// leaves Id 0, and an ID that is not a boxed int makes the cast throw.
    /// </summary>
    public Notification(Dictionary<string, Object> extras) {
        if (extras.TryGetValue(KEY,out var value)) {
            this.Key = (string)value;
        }
        if (extras.TryGetValue(ID,out value)) {
            this.Id = (int)value;
        }
        this.Extra = extras;
    }

    public Dictionary<string, Object> Extra {
        get {
            return extra;
        }
        private set {
            this.extra = value;
        }
    }

    public string Key {
        get {
            return key;
        }
        // Setting Key or Id later leaves Extra unchanged, so the property and the dictionary entry
        // can then disagree.
        set {
            this.key = value;
        }
    }

    public int Id {
        get {
            return id;
        }
        set {
            this.id = value;
        }
    }

    public string Title {
        get {
            return title;
        }
        set {
            this.title = value;
        }
    }

    public string Content {
        get {
            return content;
        }
        set {
            this.content = value;
        }
    }

     public bool Insistent {
        get {
            return insistent;
        }
        set {
            this.insistent = value;
        }
    }

    public string IconResourceKey {
        get {
            return iconResourceKey;
        }
        set {
            this.iconResourceKey = value;
        }
    }
}

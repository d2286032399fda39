// Stands in for the device's local-notification plugin: keeps the pending notifications in
// Notifications.pending and prints each one instead of scheduling it.
using System;
using System.Collections.Generic;

public static class Notifications
{
    public class Notification
    {
        public int id;
        public string title;
        public string message;
        public int delaySeconds;
    }

    public static List<Notification> pending = new List<Notification>();

    /// <summary>A notification with the same id replaces the pending one.</summary>
    public static void SetNotification(int id, string title, string message, int delaySeconds)
    {
        pending.RemoveAll(n => n.id == id);
        pending.Add(new Notification { id = id, title = title, message = message, delaySeconds = delaySeconds });
        Console.WriteLine("[notifications] #" + id + " in " + delaySeconds + " s: " + title + " - " + message);
    }

    public static void CancelAllNotification()
    {
        pending.Clear();
        Console.WriteLine("[notifications] all cancelled");
    }
}

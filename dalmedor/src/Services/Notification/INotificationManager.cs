/*
 * Local notifications: Initialize, send with an optional scheduled time, and receive. The
 * NotificationReceived event is exposed to listeners.
 */
using System;

namespace dalmedor.Services.Notification {
    public interface INotificationManager {
        event EventHandler NotificationReceived;

        void Initialize ();

        void SendNotification (string title, string message, DateTime? notifyTime = null);

        void ReceiveNotification (string title, string message);
    }
}

/*
 * Carries a notification's title and message text to event handlers.
 */
using System;
namespace dalmedor.Services.Notification
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}

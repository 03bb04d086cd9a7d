/*
 * Four lifecycle states for a notification, plus a handler type that receives the
 * NotificationBaseObject concerned.
 */
namespace GarleTro
{
    namespace Notification
    {
        public enum NotificationStatus
        {
            Initialized,
            Active,
            BeingDestroyed,
            Destroyed
        }
        public delegate void NotificationStatusEventHandler(NotificationBaseObject notification);
    }
}

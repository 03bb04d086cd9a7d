namespace GarleTro
{
    namespace Notification
    {
        /// <summary>
        /// Base of the notifications that NotificationStatusEventHandler reports on.
        /// </summary>
        public class NotificationBaseObject
        {
        }
    }
}

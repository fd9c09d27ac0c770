using Skill.Framework.UI;

namespace Skill.ServerControl
{
    /// <summary>
    /// Base for pages that can show one notification picked by id. Subclasses define what selecting
    /// means.
    /// </summary>
    public abstract class BaseNotificationPage : MenuPage
    {
        public abstract void Select(int notificationId);

        /// <summary>
        /// Selects the notification of a list item (NotificationItem.Select) by its id.
        /// </summary>
        public void Select(NotificationItem item)
        {
            Select(item.Notification.Id);
        }
    }
}

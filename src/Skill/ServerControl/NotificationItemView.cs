/*
 * Shows the details of one selected NotificationItem: its title, its body, its image when one
 * could be loaded, and a link button only when the notification has a link. Show(null) clears
 * every field, and Start calls it so the view begins empty. OpenLink passes the current item's
 * notification to NotificationManager.OpenLink.
 */
using Skill.ServerControl;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Skill.ServerControl
{
    public class NotificationItemView : MonoBehaviour
    {
        public Text Title;
        public Text Body;
        public Image Image;

        public GameObject Button;

        private NotificationItem _NotificationItem;

        void Start()
        {
            Show(null);
        }

        internal void Show(NotificationItem item)
        {
            _NotificationItem = item;
            if (_NotificationItem != null)
            {
                Title.text = _NotificationItem.Notification.Title;
                Body.text = _NotificationItem.Notification.Text;

                // LoadTexture does nothing once the item already holds a texture, so showing the
                // same item again reuses its sprite.
                _NotificationItem.LoadTexture();

                if (_NotificationItem.Sprite != null)
                {
                    Image.enabled = true;
                    Image.sprite = _NotificationItem.Sprite;
                }
                else
                {
                    Image.sprite = null;
                    Image.enabled = false;
                }

                if (!string.IsNullOrEmpty(_NotificationItem.Notification.Link))
                {
                    Button.SetActive(true);
                }
                else
                {
                    Button.SetActive(false);
                }
            }
            else
            {
                Title.text = string.Empty;
                Body.text = string.Empty;

                Image.enabled = false;

                Button.SetActive(false);
            }
        }

        public void OpenLink()
        {
            if (_NotificationItem != null)
            {
                NotificationManager.OpenLink(_NotificationItem.Notification);
            }
        }
    }
}

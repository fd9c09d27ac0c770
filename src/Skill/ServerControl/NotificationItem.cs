/*
 * A Unity list entry that shows one notification's title, bold while unread, and switches colours
 * when it is selected. Selecting it marks the notification as read and redraws the title. Select
 * hands the choice to the owning page in ListView rather than setting IsSelected itself. The entry
 * also builds a sprite from the notification's saved image file on demand, and destroys both the
 * sprite and the texture when the object is destroyed.
 */
using System.IO;
using Skill.ServerControl;
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;

namespace Skill.ServerControl
{
    public class NotificationItem : MonoBehaviour
    {
        public Image Back;
        public Text Text;
        public Color DefaultBackColor = default(Color);
        public Color SelectedBackColor = Color.red;
        public Color DefaultTextColor = Color.white;
        public Color SelectedTextColor = Color.black;

        private NotificationData.Notification _Notification;
        public NotificationData.Notification Notification
        {
            get { return _Notification; }
            set
            {
                // Text is redrawn only when a different notification object is assigned. A change
                // to the same object's Read flag needs UpdateText called again, as IsSelected
                // does.
                if (_Notification != value)
                {
                    _Notification = value;
                    UpdateText();
                }
            }
        }

        void UpdateText()
        {
            if (Text != null)
            {
                if (_Notification != null)
                {
                    if (_Notification.Read)
                    {
                        Text.text = _Notification.Title;
                    }
                    else
                    {
                        // Unread titles are wrapped in rich-text bold tags. For example, a title
                        // Sale shows as <b>Sale</b> until it is read.
                        Text.text = string.Format("<b>{0}</b>", _Notification.Title);
                    }
                }
                else
                {
                    Text.text = string.Empty;
                }
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;

                // Requires Back and Text to be assigned. Colours are reapplied on every set, even
                // when the value is unchanged.
                Back.color = _IsSelected ? SelectedBackColor : DefaultBackColor;
                Text.color = _IsSelected ? SelectedTextColor : DefaultTextColor;

                if (_IsSelected && Notification != null)
                {
                    // If the notification was unread, this raises its dirty flag, so the manager's
                    // next SaveNotificationList writes the read state to disk.
                    Notification.Read = true;
                    UpdateText();
                }
            }
        }

        public BaseNotificationPage ListView { get; set; }
        public void Select()
        {
            if (ListView != null)
            {                
                ListView.Select(this);
            }
        }

        public Sprite Sprite { get; private set; }
        private Texture2D _Texture;

        public void LoadTexture()
        {
            // An existing texture or an empty ImageName skips the file read. A failed load leaves
            // _Texture null, so a later call tries again.
            if (Notification != null && _Texture == null && !string.IsNullOrEmpty(Notification.ImageName))
            {
                var file = Utility.GetNoteImageFile(Notification.ImageName);
                _Texture = Utility.LoadTexture(file);
                if (_Texture != null)
                {
                    // The sprite covers the whole texture, with its pivot at the centre.
                    Sprite = Sprite.Create(_Texture, new Rect(0, 0, _Texture.width, _Texture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }

        void OnDestroy()
        {
            // The sprite and texture are created by this item, so it destroys them here.
            if (Sprite != null)
            {
                Destroy(Sprite);
            }
            if (_Texture != null)
            {
                Destroy(_Texture);
            }
            Sprite = null;
            _Texture = null;
        }
    }
}

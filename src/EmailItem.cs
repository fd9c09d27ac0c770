/*
 * Shows one notification. Setting Notification fills the bold title, the body and the link button,
 * and only when the value actually changes. LoadTexture loads the notification image file once
 * into a texture and sprite. OnDestroy destroys both because they are created here, and OpenLink
 * passes the notification to NotificationManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.ServerControl;
using Skill.Framework;

public class EmailItem : MonoBehaviour
{
    public Text Title;
    public Text Text;
    public Image Icon;
    public Button Link;

    private NotificationData.Notification _Notification;
    private Sprite _Sprite;
    private Texture2D _Texture;

    public NotificationData.Notification Notification
    {
        get
        {
            return _Notification;
        }
        set
        {
            if (_Notification != value)
            {
                _Notification = value;
                UpdateText();
            }
        }
    }

    private void UpdateText()
    {
        // When Text is null, every label update is skipped, including Title and Link.
        if (Text != null)
        {
            if (_Notification != null)
            {
                Title.text = string.Format("<b>{0}</b>", Notification.Title);
                Text.text = _Notification.Text;
                Link.gameObject.SetActive(!string.IsNullOrEmpty(_Notification.Link));
            }
            else
            {
                Title.text = string.Empty;
                Text.text = string.Empty;
                Link.gameObject.SetActive(false);
            }
        }
    }

    public void LoadTexture()
    {
        // Loading happens at most once per texture; a failed load leaves _Texture null, so a later
        // call tries again.
        if (Notification != null && _Texture == null && !string.IsNullOrEmpty(Notification.ImageName))
        {
            string path = Utility.GetNoteImageFile(Notification.ImageName);
            _Texture = Utility.LoadTexture(path);

            if (_Texture != null)
            {
                // The sprite covers the whole texture with a centred pivot.
                _Sprite = Sprite.Create(_Texture, new Rect(0, 0, _Texture.width, _Texture.height), new Vector2(0.5f, 0.5f));
                Icon.sprite = _Sprite;
            }
        }
    }

    private void OnDestroy()
    {
        // The sprite is detached from Icon before the texture and sprite created in LoadTexture
        // are destroyed.
        Icon.sprite = null;

        if (_Sprite != null)
            Destroy(_Sprite);

        if (_Texture != null)
            Destroy(_Texture);

        _Sprite = null;
        _Texture = null;

        Icon.sprite = null;
    }

    public void OpenLink()
    {
        NotificationManager.OpenLink(_Notification);
    }
}

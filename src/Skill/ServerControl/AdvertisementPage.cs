/*
 * Menu page that shows the app advertised by an AdvertisementManager. On show it plays the
 * manager's movie if there is one and fills the image, title and description. On hide it frees the
 * sprite and texture it made and clears the text.
 */
using Skill.Framework.UI;
using UnityEngine;
using UnityEngine.UI;
namespace Skill.ServerControl
{
    public class AdvertisementPage : MenuPage
    {
        public AdvertisementManager Manager;
        public Image Image;
        public Text GameTitle;
        public Text GameDescription;
        
        /// <summary>
        /// The page owns both objects from Show until Hide, which destroys them.
        /// </summary>
        private Texture2D _Texture;
        private Sprite _Sprite;

        public override void Show(bool wasInStack)
        {
            base.Show(wasInStack);
            if (Manager != null)
            {
                if (Manager.IsAvailable)
                {
                    if (Manager.HasMovie)
                    {
                        Manager.PlayMovie();
                    }
                    _Texture = Manager.GetAppImage();
                    if (_Texture != null)
                    {
                        // The sprite covers the whole texture and has its pivot at the center.
                        _Sprite = Sprite.Create(_Texture, new Rect(0, 0, _Texture.width, _Texture.height), new Vector2(0.5f, 0.5f));
                    }

                    Image.sprite = _Sprite;
                    GameTitle.text = Manager.AppTitle;
                    GameDescription.text = Manager.AppDescription;
                }
                else
                {
                    GameTitle.text = string.Empty;
                    GameDescription.text = string.Empty;
                    // With nothing to show, the page calls Back right after it has been shown.
                    Back();
                }
            }
            else
            {
                Debug.LogError("can not find instance of AdvertisementManager");
            }
        }

        public override void Hide(bool isInStack)
        {
            if (_Sprite != null)
            {
                // The sprite is destroyed before the texture it was built from.
                Destroy(_Sprite);
            }
            if (_Texture != null)
            {
                Destroy(_Texture);
            }

            _Sprite = null;
            _Texture = null;
            GameTitle.text = string.Empty;
            GameDescription.text = string.Empty;

            base.Hide(isInStack);
        }

        public void OpenPage()
        {
            if (Manager != null)
            {
                Manager.OpenPage();
            }
        }
    }
}

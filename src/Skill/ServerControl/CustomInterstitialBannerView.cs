/*
 * Full-screen interstitial banner. Show pauses the game, mutes audio and loads the banner image
 * from disk. Click opens the linked target, and Close undoes Show and reports back. Show and Close
 * must be paired, because Close restores the time scale and volume saved by the latest Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Skill.Framework;
namespace Skill.ServerControl
{
    public class CustomInterstitialBannerView : MonoBehaviour
    {
        public Image Banner;

        private CustomInterstitialData.InterstitialVideo _Interstitial;
        private float _SavedTimeScale;
        private float _SavedAudioVolume;
        private Texture2D _Texture;
        private Sprite _Sprite;
        private Action<bool> _Result;
        private bool _BannerEnable;

        public void Show(CustomInterstitialData.InterstitialVideo interstitial, bool bannerEnable, Action<bool> result)
        {
            _Interstitial = interstitial;
            _Result = result;
            _BannerEnable = bannerEnable;

            _SavedTimeScale = Time.timeScale;
            // The time scale and volume are saved before being set to zero, so Close can restore
            // them.
            Time.timeScale = 0;
            gameObject.SetActive(true);
            _SavedAudioVolume = AudioListener.volume;
            AudioListener.volume = 0;
            var path = Utility.GetRootPath(interstitial.Directory, interstitial.ImageFileName);

            // If the image file is missing, the view still shows, but without a new sprite.
            if (File.Exists(path))
            {
                _Texture = Utility.LoadTexture(path);
                _Sprite = Sprite.Create(_Texture, new Rect(0, 0, _Texture.width, _Texture.height), new Vector2(0.5f, 0.5f));
                Banner.sprite = _Sprite;
            }
        }

        public void Click()
        {
            // GlobalApp and App open a store page for Link, Developer opens the developer page for
            // AppSetting's DeveloperName, and any other type opens Link as a URL.
            switch (_Interstitial.LinkType)
            {
                case LinkType.GlobalApp:
                    MarketUtility.OpenPageGlobal(_Interstitial.Link);
                    break;
                case LinkType.App:
                    MarketUtility.OpenPage(_Interstitial.Link, AppSetting.Instance.Market);
                    break;
                case LinkType.Developer:
                    MarketUtility.OpenDeveloperPage(AppSetting.Instance.DeveloperName, AppSetting.Instance.Market);
                    break;
                default:
                    Application.OpenURL(_Interstitial.Link);
                    break;
            }
        }

        public void Close()
        {
            Banner.sprite = null;
            if (_Sprite != null)
            {
                Destroy(_Sprite);
            }
            if (_Texture != null)
            {
                Destroy(_Texture);
            }

            _Sprite = null;
            _Texture = null;

            gameObject.SetActive(false);
            Time.timeScale = _SavedTimeScale;
            AudioListener.volume = _SavedAudioVolume;

            if (_Result != null)
            {
                // The callback always receives true and is then cleared, so it runs once per Show.
                _Result(true);
            }
            _Result = null;

            // The banner is turned back on only if Show was told it had been enabled.
            if (_BannerEnable)
            {
                BannerAdManager.EnableBanner();
            }

            _BannerEnable = false;
        }


        /// <summary>
        /// Update is not scaled by time, so it still runs while the time scale is 0, and Escape or
        /// Menu can still close the view.
        /// </summary>
        private void Update()
        {
            if (UserPressedMenuButton())
            {
                Close();
            }
        }

        protected virtual bool UserPressedMenuButton()
        {
            return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu);
        }
    }
}

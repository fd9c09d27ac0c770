/*
 * Lazily created singleton that stores the banner's horizontal and vertical position as integers
 * in the inherited Stream settings, under the keys BHP and BVP.
 */
using Skill.Framework;
using Skill.Plugins;
using UnityEngine;

namespace Skill.ServerControl
{
    public class BannerSettings : PluginSettings
    {
        private static BannerSettings _Instance;
        public static BannerSettings Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new BannerSettings();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Display name for these plugin settings.
        /// </summary>
        public override string Name { get { return "Banner Settings"; } }

        [ExposeProperty(1, "Horizontal")]
        public BannerHorizontalPosition BannerHorizontalPosition
        {
            // A missing key reads as 0, which is cast to the enum member with value 0.
            get { return (BannerHorizontalPosition)Stream.GetInt("BHP", 0); }
            set { Stream.Set("BHP", ((int)value)); }
        }

        [ExposeProperty(2, "Vertical")]
        public BannerVerticalPosition BannerVerticalPosition
        {
            get { return (BannerVerticalPosition)Stream.GetInt("BVP", 0); }
            set { Stream.Set("BVP", ((int)value)); }
        }
    }
}

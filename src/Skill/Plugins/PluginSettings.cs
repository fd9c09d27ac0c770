/*
 * Base for plugin settings that adds two bool flags stored in Stream under keys built from the
 * lowercased Name, both false until set.
 */
using System;
using UnityEngine;
using Skill.Framework;

namespace Skill.Plugins
{
    public abstract class PluginSettings : Settings
    {
        public bool IsEnabled
        {
            get
            {
                return Stream.GetBool(Name.ToLower(), false);
            }
            set
            {
                Stream.Set(Name.ToLower(), value);
            }
        }

        [ExposeProperty(0, "Define Symbols", null)]
        public bool DefineSymbols
        {
            get
            {
                // For Name "Ads", the keys are "ads" and "ads_DefineSymbols".
                return Stream.GetBool(Name.ToLower() + "_DefineSymbols", false);
            }

            set
            {
                Stream.Set(Name.ToLower() + "_DefineSymbols", value);
            }
        }
    }
}

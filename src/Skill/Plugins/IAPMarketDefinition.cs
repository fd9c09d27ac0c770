/*
 * Scene component listing the packages on sale, each pairing a currency amount, extra amount,
 * price and icon with item and product ids.
 */
using UnityEngine;
using Skill.Framework.Managers;
using System;
using Skill.Framework;

namespace Skill.Plugins
{
    public class IAPMarketDefinition : MonoBehaviour
    {
        public MarketPackage[] Packages;
    }

    [Serializable]
    public class MarketPackage
    {
        [HideInInspector]
        public string Name;

        public CurrencyType Currency;
        public int Count;
        public int Extra;
        public int Price;
        public Sprite Icon;

        public string ItemId;
        public string ProductId;
    }
}

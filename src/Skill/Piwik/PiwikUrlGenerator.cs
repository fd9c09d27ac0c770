using System;
using System.Globalization;
using UnityEngine;

namespace Skill.Piwik
{
    /// <summary>
    /// Builds the request URLs of Piwik's HTTP tracking API (piwik.php) for one site (the game's id).
    /// The visitor id is taken from the device id, so every request of a device counts as one visitor.
    /// </summary>
    public class PiwikUrlGenerator
    {
        private int _GameId;
        private string _BaseUrl;

        public PiwikUrlGenerator(int gameId, string baseUrl)
        {
            _GameId = gameId;
            _BaseUrl = baseUrl != null ? baseUrl : string.Empty;
        }

        /// <summary>
        /// Request that reports an event (category, action and optional name and value)
        /// </summary>
        public string GetUrlTrackEvent(string category, string action, string name, string value)
        {
            string url = GetBaseUrl() + "&e_c=" + Escape(category) + "&e_a=" + Escape(action);
            if (!string.IsNullOrEmpty(name))
                url += "&e_n=" + Escape(name);
            if (!string.IsNullOrEmpty(value))
                url += "&e_v=" + Escape(value);
            return url;
        }

        /// <summary>
        /// Request that reports a click on an outlink or a download of the given url
        /// </summary>
        public string GetUrlTrackAction(string url, ActionType actionType)
        {
            return GetBaseUrl() + (actionType == ActionType.Download ? "&download=" : "&link=") + Escape(url);
        }

        /// <summary>
        /// Request that reports a reached goal with its revenue
        /// </summary>
        public string GetUrlTrackGoal(int goalId, float revenue)
        {
            return GetBaseUrl() + "&idgoal=" + goalId + "&revenue=" + revenue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Request that reports a view of the page (screen) with the given title
        /// </summary>
        public string GetUrlTrackPageView(string title)
        {
            return GetBaseUrl() + "&action_name=" + Escape(title != null ? title : string.Empty);
        }

        private string GetBaseUrl()
        {
            string visitor = Skill.Framework.Utility.GenerateMD5(SystemInfo.deviceUniqueIdentifier).Substring(0, 16).ToLowerInvariant();
            return string.Format("{0}piwik.php?idsite={1}&rec=1&apiv=1&_id={2}", _BaseUrl, _GameId, visitor);
        }

        private static string Escape(string text)
        {
            return Uri.EscapeDataString(text != null ? text : string.Empty);
        }
    }
}

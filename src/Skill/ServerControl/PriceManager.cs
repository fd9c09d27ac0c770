/*
 * Keeps one persistent price collection (discount campaigns and coin packages per game) and picks
 * from it the campaign running now for this app. Awake builds an empty validated collection,
 * replaces it with the copy cached in PlayerPrefs if there is one, and picks the active campaign.
 * Start arms a timer; Update starts a download from Url when the timer is over and no download
 * runs. A good download is parsed, validated, cached and used. The timer is then armed again, for
 * Interval or 60 seconds. The static members read _ActiveOff and _Game; HasOff and
 * TimeUntilEndOfCurrentOff drop _ActiveOff once its end has passed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Skill.Framework;
using Skill.Framework.IO;
using UnityEngine;
using UnityEngine.UI;
using DateTime = System.DateTime;

namespace Skill.ServerControl
{
	/// <summary>
	/// Singleton that keeps the discount campaigns and coin packages cached, downloads them from Url
	/// on a timer, and exposes the active campaign and this app's packages through static members.
	/// </summary>
	public class PriceManager : MonoBehaviour
	{
		/// <summary>
		/// Seconds to wait after a completed download; a failed one is retried after 60 seconds
		/// instead.
		/// </summary>
		public float Interval = 600f;
		public string Url;
		public static DateTime StartCurrentOff
		{
			get
			{
				if (_Instance != null && _Instance._ActiveOff != null)
				{
					return _Instance._ActiveOff.Start.ToSystem();
				}
				return DateTime.MinValue;
			}
		}

		public static DateTime EndCurrentOff
		{
			get
			{
				if (_Instance != null && _Instance._ActiveOff != null)
				{
					return _Instance._ActiveOff.End.ToSystem();
				}
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Seconds left in the active campaign. Once the end has passed it clears _ActiveOff, so
		/// the other static members report no campaign until FindActiveOff runs after the next
		/// download.
		/// </summary>
		public static float TimeUntilEndOfCurrentOff
		{
			get
			{
				if (_Instance != null && _Instance._ActiveOff != null)
				{
					DateTime now = _Instance.GetNow();
					if (now > _Instance._ActiveOff.End.ToSystem())
					{
						_Instance._ActiveOff = null;
						return 0;
					}
					else
					{
						return (float)(_Instance._ActiveOff.End.ToSystem() - now).TotalSeconds;
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// Uses the UniversalTime clock when there is an instance, else the device's local clock.
		/// </summary>
		DateTime GetNow()
		{
			if (UniversalTime.Instance != null)
			{
				return UniversalTime.Instance.Now;
			}
			return DateTime.Now;
		}

		static PriceManager _Instance;
		PriceCollection _Collection;
		PriceCollection.Game _Game;
		PriceCollection.OffPrice _ActiveOff;
		const string OFFSKEY = "OFFSPACKS";

		#region mono

		/// <summary>
		/// The empty collection is validated first, so Games is an empty array, not null, when no
		/// cache exists.
		/// </summary>
		void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
				
				_Collection = new PriceCollection();
				Validate(_Collection);
				LoadOffs();
				FindActiveOff();
			}
			else
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Takes the first campaign of a game named AppId whose range holds now, both ends
		/// included. A campaign from 10:00 to 12:00 is active at 12:00 exactly, and HasOff still
		/// says true then, since it only drops a campaign after its end.
		/// </summary>
		void FindActiveOff()
		{
			DateTime now = GetNow();
			_ActiveOff = null;
			_Game = null;
			foreach (var game in _Collection.Games)
			{
				if (AppSetting.Instance.AppId == game.Name)
				{
					_Game = game;
					foreach (var off in game.Offs)
					{
						if (now >= off.Start.ToSystem())
						{
							if (now <= off.End.ToSystem())
							{
								_ActiveOff = off;
								return;
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Replaces null names with empty strings and null arrays with empty ones, so later loops
		/// need no null checks. A start or end year below DateTime.MinValue.Year becomes
		/// DateTime.MinValue. Descriptions are left as they are, which is why GetOffDescription
		/// checks them for null.
		/// </summary>
		void Validate(PriceCollection collection)
		{
			if (collection.Games == null)
			{
				collection.Games = new PriceCollection.Game[0];
			}
			foreach (var game in collection.Games)
			{
				if (game.Name == null)
				{
					game.Name = string.Empty;
				}
				if (game.Offs == null)
				{
					game.Offs = new PriceCollection.OffPrice[0];
				}
				if (game.Packages == null)
				{
					game.Packages = new PriceCollection.BuyPackage[0];
				}
				foreach (var off in game.Offs)
				{
					if (off.Start.Year < DateTime.MinValue.Year)
					{
						off.Start = new Skill.Framework.IO.DateTime(DateTime.MinValue, false, false);
					}
					if (off.End.Year < DateTime.MinValue.Year)
					{
						off.End = new Skill.Framework.IO.DateTime(DateTime.MinValue, false, false);
					}
					if (off.Packages == null)
					{
						off.Packages = new PriceCollection.OffPackage[0];
					}
					foreach (var pack in off.Packages)
					{
						if (pack.Name == null)
						{
							pack.Name = string.Empty;
						}
					}
				}
				
			}
		}

		void SaveOffs()
		{
			if (_Collection != null)
			{
				SaveUtil.SaveXmlToPlayerPrefs(_Collection, OFFSKEY);
			}
		}

		/// <summary>
		/// Without the key, the current collection stays as it is.
		/// </summary>
		void LoadOffs()
		{
			if (PlayerPrefs.HasKey(OFFSKEY))
			{
				_Collection = new PriceCollection();
				SaveUtil.LoadXmlFromPlayerPrefs(_Collection, OFFSKEY);
				Validate(_Collection);
			}
		}

		/// <summary>
		/// First download three seconds after start.
		/// </summary>
		void Start()
		{
			_RetryTW.Begin(3f);
		}

		#endregion

		#region api

		/// <summary>
		/// Empty string when there is no campaign, no Localization instance or no description in
		/// the selected language.
		/// </summary>
		public static string GetOffDescription()
		{
			if (_Instance != null && _Instance._ActiveOff != null && _Instance._ActiveOff.Descriptions != null && Skill.Framework.Localization.HasInstance)
			{
				foreach (var d in _Instance._ActiveOff.Descriptions)
				{
					if (d.Language == Localization.SelectedLanguage)
						return d.Description;
				}
			}
			return string.Empty;
		}

		public static bool HasOff()
		{
			if (_Instance != null && _Instance._ActiveOff != null)
			{
				DateTime now = _Instance.GetNow();
				if (now > _Instance._ActiveOff.End.ToSystem())
				{
					_Instance._ActiveOff = null;
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Unlike HasOff, this does not check whether the campaign has ended; 0 when the package is
		/// not listed.
		/// </summary>
		public static int GetOffPercent(string packageName)
		{
			if (_Instance != null && _Instance._ActiveOff != null)
			{
				foreach (var pack in _Instance._ActiveOff.Packages)
				{
					if (pack.Name == packageName)
						return pack.Percent;
				}
			}
			return 0;
		}

		public static int GetNewPrice(string packageName)
		{
			if (_Instance != null && _Instance._ActiveOff != null)
			{
				foreach (var pack in _Instance._ActiveOff.Packages)
				{
					if (pack.Name == packageName)
						return pack.Price;
				}
			}
			return 0;
		}

		/// <summary>
		/// True only while the campaign has not ended and lists the package with a percent above
		/// zero.
		/// </summary>
		public static bool HasOff(string packageName)
		{
			if (HasOff())
			{
				if (_Instance != null && _Instance._ActiveOff != null)
				{
					foreach (var pack in _Instance._ActiveOff.Packages)
					{
						if (pack.Name == packageName)
							return pack.Percent > 0;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The server's coin package of this app with the given id, or null when the server gives
		/// none.
		/// </summary>
		public static PriceCollection.BuyPackage GetPackage(string packageId)
		{
			if (_Instance != null && _Instance._Game != null)
			{
				foreach (var pack in _Instance._Game.Packages)
				{
					if (pack.Id == packageId)
						return pack;
				}
			}
			return null;
		}

		#endregion

		#region download and load

		bool _IsDownloading;
		TimeWatch _RetryTW;
		void Update()
		{
			// The _IsDownloading check keeps a second download from starting while one runs.
			if (_RetryTW.IsEnabledAndOver && !_IsDownloading)
			{
				_RetryTW.End();
				if (!string.IsNullOrEmpty(Url))
				{
					StartCoroutine(TryAgain());
				}
				else
				{
					Debug.LogWarning("Invalid offchecker address");
				}
			}
		}

		/// <summary>
		/// An error or an empty response counts as failed and is retried in 60 seconds. Content
		/// that fails to parse still counts as completed, since Load catches its own exceptions.
		/// </summary>
		IEnumerator TryAgain()
		{
			_IsDownloading = true;
			bool isDownloadCompleted = true;
			using (WWW www = new WWW(Url))
			{
				yield return www;
				if (www.isDone)
				{
					if (!string.IsNullOrEmpty(www.error))
					{
						print(www.error);
						isDownloadCompleted = false;
					}
					else if (www.bytesDownloaded > 0 && www.bytes != null)
					{
						try
						{
							Load(www.text);
						}
						catch (Exception ex)
						{
							Debug.LogException(ex);
						}
					}
					else
					{
						isDownloadCompleted = false;
					}
				}
			}
			if (!isDownloadCompleted)
			{
				_RetryTW.Begin(60f, true);
			}
			else
			{
				_RetryTW.Begin(Interval, true);
			}
			_IsDownloading = false;
			// Picks again by the current time even after a failed download, using the collection
			// already held.
			FindActiveOff();
			yield return null;
		}

		/// <summary>
		/// Parses into a new collection, so content that fails to parse leaves the current
		/// collection and the cache unchanged.
		/// </summary>
		void Load(string content)
		{
			if (string.IsNullOrEmpty(content))
				return;
			try
			{
				PriceCollection tmp = new PriceCollection();
				SaveUtil.LoadFromXmlContent(tmp, content);
				Validate(tmp);
				_Collection = tmp;
				SaveOffs();
				FindActiveOff();
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
			}
		}
		#endregion
	}
}

/*
 * Runs a cross-promotion rotation. It downloads an XML app list, caches that list and each app's
 * small banner, orientation images and movie on disk, picks which app to offer, and reports view
 * counts back to a server. Awake restores the cached list and the stored view counts. Start
 * resolves the media ids and arms two TimeWatch timers, and Update polls those timers to launch
 * either the TryAgain download coroutine or the PostViewed report coroutine. The public getters
 * read the shared _LocalAdData, _Media and _ShowingApp, and Next moves _ShowingApp to the next app
 * that passes IsAppReadyToShow. View counts and the last shown index persist in PlayerPrefs, so
 * both the rotation and the view limits carry across runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Skill.Framework;
using Skill.Plugins;
using Skill.Framework.IO;
using Skill.Framework.Text;

namespace Skill.ServerControl
{
	public class AdvertisementManager : MonoBehaviour
	{
		/// <summary>
		/// FindMedia compares this with each Media.AppId when no media matches _MarketMediaId. When
		/// it is left empty, Start takes AppSetting.Instance.AppId instead.
		/// </summary>
		public string MediaId = null;
		/// <summary>
		/// Address of the XML list that TryAgain fetches; its content is deserialized into an
		/// AdvertisementData.
		/// </summary>
		public string Url = "http://ads.example/gamedata/Adv/GameList.xml";
		/// <summary>
		/// Landscape and Portrait decide which orientation images TryAgain downloads. GetAppImage
		/// also falls back to the other orientation only when that orientation's flag is set. Small
		/// banners and movies are fetched regardless of these flags.
		/// </summary>
		public bool Landscape = true;
		public bool Portrait = true;
		public bool DownloadOnStart = true;
		/// <summary>
		/// While this is empty, Update never starts PostViewed.
		/// </summary>
		public string PostViewUrl = string.Empty;
		/// <summary>
		/// Appended to the report string before hashing, so the hash depends on it; the value
		/// itself is never placed in the form.
		/// </summary>
		public string HashSecurity = "YOUR_HASH_SECRET";

		/// <summary>
		/// _IsDownloading blocks overlapping TryAgain runs, while _StopDownload only keeps Update
		/// from starting the next one.
		/// </summary>
		private bool _IsDownloading = false;
		private bool _StopDownload = false;
		/// <summary>
		/// Set true at the start of each TryAgain run and cleared by any failed step; a false value
		/// at the end of the run schedules a retry.
		/// </summary>
		private bool _IsDownloadCompleted = false;
		private TimeWatch _RetryTW = new TimeWatch();
		private TimeWatch _RetryPostViewTW = new TimeWatch();
		/// <summary>
		/// Parsed list from the last successful download. It is kept across runs, so a retry skips
		/// fetching the list again and only redoes missing media.
		/// </summary>
		private AdvertisementData _NewAdData = null;
		private AdvertisementData _LocalAdData;
		private ViewedApps _ViewedApps = null;
		/// <summary>
		/// Apps already offered in this run, consulted only when the media's OnePerRun is set. The
		/// list is not persisted.
		/// </summary>
		private List<AdvertisementData.App> _ShowedApps = null;
		private AdvertisementData.Media _Media = null;
		/// <summary>
		/// Market-specific id from AppSetting.CreateMarketId. FindMedia prefers it over MediaId,
		/// and PostViewed sends it as the media field.
		/// </summary>
		private string _MarketMediaId = null;
		private AdvertisementData.App _ShowingApp;

		/// <summary>
		/// PlayerPrefs keys for three values: the serialized view counts, the index of the last
		/// shown app, and a 1/0 flag telling whether the counts changed since the last accepted
		/// report.
		/// </summary>
		private const string ViewedAppsID = "MMADVViewedGAMES";
		private const string LASTVIEWEDKEY = "ADLASTVIEWEDKEY";
		private const string VIEWMODIFIED = "ADVIEWMODIFIED";

		public void StopDownload()
		{
			// Does not cancel a TryAgain run already in progress. It only stops Update from
			// starting another run, including a retry that the current run schedules.
			_StopDownload = true;
		}

		public void StartDownload()
		{
			_StopDownload = false;
			// While a download runs, the timer is left alone; that run arms its own retry if it
			// ends incomplete.
			if (!_IsDownloading)
			{
				_RetryTW.Begin(1f);
			}
		}

		protected virtual void Awake()
		{
			_IsDownloading = false;
			_LocalAdData = null;
			// Must exist before LoadAppData runs, because LoadAppData calls Next, which reads this
			// list.
			_ShowedApps = new List<AdvertisementData.App>();

			// Keeps the manager alive across scene loads, so the rotation and the OnePerRun list
			// last for the whole run.
			DontDestroyOnLoad(gameObject);
			// LoadAppData runs before LoadViewedApps, so during its call to Next _ViewedApps is
			// still null and every view count reads as zero.
			LoadAppData();
			LoadViewedApps();
		}

		private void LoadAppData()
		{
			if (System.IO.File.Exists(AppListSaveFilePath))
			{
				// A corrupt or unreadable file is logged and replaced by an empty list, so Awake
				// does not fail.
				try
				{
					_LocalAdData = new AdvertisementData();
					SaveUtil.LoadFromXmlFile(_LocalAdData, AppListSaveFilePath);
				}
				catch(Exception exp)
				{
					_LocalAdData = null;
					Debug.LogException(exp);
				}
			}

			if (_LocalAdData == null)
			{
				_LocalAdData = new AdvertisementData();
			}

			// Validate replaces null arrays and strings, so the code below can use Apps, Medias
			// and Pages without null checks.
			Validate(_LocalAdData);
			FindMedia(_LocalAdData.Medias);
			
			if (_LocalAdData != null)
			{
				if (_LocalAdData.Apps != null)
				{
					// The saved index is restored only if it still fits the list; for example,
					// index 4 with 3 apps resets to -1. When a media matched, Next then advances
					// past the restored app, so each launch offers the following ready one.
					int index = LastViewedIndex;
					if (index >= 0 && index < _LocalAdData.Apps.Length)
					{
						_ShowingApp = _LocalAdData.Apps[index];
					}
					else
					{
						LastViewedIndex = -1;
					}
					Next();
				}
			}
			else
			{
				LastViewedIndex = -1;
			}
		}

		public static void Validate(AdvertisementData gl)
		{
			// Normalizes in place: null arrays become empty and each element is normalized.
			// TryAgain relies on this before it reads Apps.Length.
			if (gl == null)
				return;

			if (gl.Apps == null)
				gl.Apps = new AdvertisementData.App[0];

			foreach (var app in gl.Apps)
				Validate(app);

			if (gl.Medias == null)
				gl.Medias = new AdvertisementData.Media[0];

			foreach (var media in gl.Medias)
				Validate(media);

			if (gl.Pages == null)
				gl.Pages = new AdvertisementData.PageUrl[0];

			foreach (var page in gl.Pages)
				Validate(page);
		}

		private static void Validate(AdvertisementData.PageUrl p)
		{
			if (p.Adress == null)
				p.Adress = string.Empty;
			if (p.Name == null)
				p.Name = string.Empty;
		}

		private static void Validate(AdvertisementData.Media m)
		{
			if (m.DeveloperName == null)
				m.DeveloperName = string.Empty;

			if (m.AppNames == null)
				m.AppNames = new string[0];

			if (m.AppId == null)
				m.AppId = string.Empty;
		}

		private static void Validate(AdvertisementData.App g)
		{
			if (g.Descriptions == null)
				g.Descriptions = new AdvertisementData.AppDescription[0];

			foreach (var desc in g.Descriptions)
				Validate(desc);

			if (g.Identifiers == null)
				g.Identifiers = new AdvertisementData.Identifier[0];

			if (g.Name == null)
				g.Name = string.Empty;

			System.DateTime utcNow = System.DateTime.Now.ToUniversalTime();
			// An app whose StartDate year is below System.DateTime.MinValue's year gets a window
			// running from the current UTC time to three years later.
			if (g.StartDate.Year < System.DateTime.MinValue.Year)
			{
				g.StartDate = new Skill.Framework.IO.DateTime(utcNow, false, false);
				g.EndDate = new Skill.Framework.IO.DateTime(utcNow.AddYears(3), false, false);
			}
		}

		private static void Validate(AdvertisementData.AppDescription gd)
		{
			if (gd.Description == null)
				gd.Description = string.Empty;

			if (gd.LandscapeImageUrl == null)
				gd.LandscapeImageUrl = string.Empty;

			if (gd.MovieUrl == null)
				gd.MovieUrl = string.Empty;

			if (gd.PortraitImageUrl == null)
				gd.PortraitImageUrl = string.Empty;

			if (gd.SmallBannerImageUrl == null)
				gd.SmallBannerImageUrl = string.Empty;

			if (gd.Title == null)
				gd.Title = string.Empty;

			if (gd.Webpage == null)
				gd.Webpage = string.Empty;
		}

		/// <summary>
		/// Looks first for the media whose AppId equals _MarketMediaId, then for one equal to
		/// MediaId; when neither matches, _Media becomes null. A null or empty array leaves _Media
		/// unchanged.
		/// </summary>
		private void FindMedia(AdvertisementData.Media[] medias)
		{
			if (medias != null && medias.Length > 0)
			{
				_Media = null;
				foreach (var media in medias)
				{
					if (media.AppId == _MarketMediaId)
					{
						_Media = media;
						break;
					}
				}
				
				if (_Media == null)
				{
					foreach (var media in medias)
					{
						if (media.AppId == MediaId)
						{
							_Media = media;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// With no media, every app counts as present. With a media, only names listed in its
		/// AppNames count, so an empty AppNames hides every app.
		/// </summary>
		private bool IsAppExistInMedia(string gameName)
		{
			if (_Media != null)
			{
				if (_Media.AppNames != null && _Media.AppNames.Length > 0 && _Media.AppNames.Contains(gameName))
				{
					return true;
				}
				return false;
			}
			return true;
		}

		private void LoadViewedApps()
		{
			_ViewedApps = new ViewedApps();

			if (PlayerPrefs.HasKey(ViewedAppsID))
			{
				// If parsing fails, _ViewedApps stays the empty instance created above and is
				// reset and saved, so the counts start over.
				try
				{
					string str = PlayerPrefs.GetString(ViewedAppsID);
					ViewedApps loaded = new ViewedApps();
					SaveUtil.LoadFromXmlContent(loaded, str);
					_ViewedApps = loaded;
				}
				catch (System.Exception exp)
				{
					ResetViewedApps();
					Debug.Log(exp.Message);
				}
			}
			else
			{
				ResetViewedApps();
			}
		}

		/// <summary>
		/// Saves with modified set to false, so clearing the counts does not raise the report flag.
		/// It needs _ViewedApps to be non-null, which LoadViewedApps ensures before calling it.
		/// </summary>
		public void ResetViewedApps()
		{
			_ViewedApps.Apps = new ViewedApps.App[0];
			SaveViewedApps(false);
		}

		private void SaveViewedApps(bool modified)
		{
			if (_ViewedApps != null)
			{
				// The flag is only raised here; PostViewed clears it after the server accepts a
				// report.
				if (modified)
					IsViewModified = true;

				string str = SaveUtil.SaveToXmlContent(_ViewedApps);
				PlayerPrefs.SetString(ViewedAppsID, str);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// -1 means nothing has been shown yet, both when the key is absent and after an
		/// out-of-range index was discarded.
		/// </summary>
		private int LastViewedIndex
		{
			get
			{
				if (PlayerPrefs.HasKey(LASTVIEWEDKEY))
					return PlayerPrefs.GetInt(LASTVIEWEDKEY);
				return -1;
			}
			set
			{
				PlayerPrefs.SetInt(LASTVIEWEDKEY, value);
			}
		}

		private bool IsViewModified
		{
			get
			{
				// A missing key reads as false.
				return PlayerPrefs.HasKey(VIEWMODIFIED) && PlayerPrefs.GetInt(VIEWMODIFIED) > 0;
			}
			set
			{
				PlayerPrefs.SetInt(VIEWMODIFIED, value ? 1 : 0);
			}
		}

		protected virtual void Start()
		{
			if (string.IsNullOrEmpty(MediaId) && AppSetting.Instance != null)
			{
				MediaId = AppSetting.Instance.AppId;
			}

			if (string.IsNullOrEmpty(MediaId))
			{
				Debug.LogError("MediaId is invalid");
			}
			else if (AppSetting.Instance != null)
			{
				// The market id is computed only for a usable MediaId. Otherwise it stays null,
				// and FindMedia can match only through MediaId.
				_MarketMediaId = AppSetting.Instance.CreateMarketId(MediaId);
			}

			if (DownloadOnStart)
			{
				_RetryTW.Begin(1f);
			}

			// The first report check fires on Begin(65); after that, Update rearms the timer with
			// 300 each time it expires.
			_RetryPostViewTW.Begin(65);
		}

		void Update()
		{
			// The download branch wins when both timers are over. End stops _RetryTW, so this
			// check fires once per arming.
			if (_RetryTW.IsEnabledAndOver && !_StopDownload && !_IsDownloading)
			{
				_RetryTW.End();
				StartCoroutine(TryAgain());
			}
			else if (_RetryPostViewTW.IsEnabledAndOver && _Media != null)
			{
				// Rearmed on every expiry, even when the conditions below block a post, so the
				// checks keep recurring.
				_RetryPostViewTW.Begin(300);
				if (!_IsDownloading && !_IsPostingViewedApps && _Media.PostViewReport && IsViewModified && !string.IsNullOrEmpty(PostViewUrl))
				{
					StartCoroutine(PostViewed());
				}
			}
		}

		private IEnumerator TryAgain()
		{
			// _IsDownloadCompleted starts true, and each failure below clears it.
			_IsDownloading = true;
			_IsDownloadCompleted = true;

			// A list kept from an earlier successful run is reused, so a retry only fetches
			// missing images and movies.
			if (_NewAdData == null)
			{
				using (WWW gamelistWWW = new WWW(Url))
				{
					yield return gamelistWWW;
					if (gamelistWWW.isDone)
					{
						if (!string.IsNullOrEmpty(gamelistWWW.error))
						{
							print(gamelistWWW.error);
							_IsDownloadCompleted = false;
						}
						else if (gamelistWWW.bytesDownloaded > 0 && gamelistWWW.bytes != null && !string.IsNullOrEmpty(gamelistWWW.text))
						{
							// A parse or write error drops the new list and marks the run
							// incomplete.
							try
							{
								// Saved to the file Awake reads, where no media is known yet.
								string filename = Utility.GetFilePath("AppList.xml");
								AdvertisementData gl = new AdvertisementData();
								SaveUtil.LoadFromXmlContent(gl, gamelistWWW.text);

								_NewAdData = gl;
								Validate(_NewAdData);

								string path = System.IO.Path.GetDirectoryName(filename);
								if (!System.IO.Directory.Exists(path))
								{
									System.IO.Directory.CreateDirectory(path);
								}

								if (System.IO.File.Exists(filename))
								{
									System.IO.File.Delete(filename);
								}

								// AppComparer reverses Priority's order, so with an ascending
								// sort, priorities 1, 5, 3 become 5, 3, 1, and Next's scan from
								// the front tries higher priorities first.
								if (_NewAdData.Apps.Length > 1)
									Skill.Framework.Utility.QuickSort(_NewAdData.Apps, new AppComparer());

								SaveUtil.SaveToXmlFile(_NewAdData, filename);
							}
							catch (Exception e)
							{
								Debug.Log(e.Message);
								_NewAdData = null;
								_IsDownloadCompleted = false;
							}
						}
						else
						{
							_IsDownloadCompleted = false;
						}
					}
				}
			}

			// An empty or failed download keeps the old list in place.
			if (_NewAdData != null && _NewAdData.Apps.Length > 0)
			{
				if (_LocalAdData != null)
				{
					// This must run before _LocalAdData is replaced below, because FindDescription
					// searches _LocalAdData for the old description.
					foreach (var newApp in _NewAdData.Apps)
					{
						var localApp = FindApp(_LocalAdData, newApp.Name);
						if (localApp != null && newApp.Descriptions != null && IsValidFileName(newApp.Name))
						{
							foreach (var newDesc in newApp.Descriptions)
							{
								var localDesc = FindDescription(newApp.Name, newDesc.Language);
								// When a description's Version rises, for example from 2 to 3, its
								// cached files are deleted. The loop below fetches only files that
								// are missing, so it downloads them again.
								if (localDesc != null && localDesc.Version < newDesc.Version)
								{
									var portraitFilePath = GetPortraitImageFile(newApp.Name, localDesc.Language);
									var landscapeFilePath = GetLandscapeImageFile(newApp.Name, localDesc.Language);
									var smallBannerFilePath = GetSmallBannerImageFile(newApp.Name, localDesc.Language);
									var movieFilePath = GetMovieFile(newApp.Name, localDesc.Language);

									if (System.IO.File.Exists(portraitFilePath))
										System.IO.File.Delete(portraitFilePath);
									if (System.IO.File.Exists(landscapeFilePath))
										System.IO.File.Delete(landscapeFilePath);
									if (System.IO.File.Exists(smallBannerFilePath))
										System.IO.File.Delete(smallBannerFilePath);
									if (System.IO.File.Exists(movieFilePath))
										System.IO.File.Delete(movieFilePath);
								}
							}
						}
					}
				}

				_LocalAdData = _NewAdData;
			}
			
			if (_LocalAdData != null)
			{
				// Re-matched after every run, since the new list may carry different medias.
				FindMedia(_LocalAdData.Medias);
			}
			
			// Media downloads need a matched media; without one, nothing beyond the list is
			// fetched.
			if (_Media != null && _LocalAdData != null && _LocalAdData.Apps != null)
			{
				foreach (var gameData in _LocalAdData.Apps)
				{
					if (gameData.Descriptions == null)
					{
						gameData.Descriptions = new AdvertisementData.AppDescription[0];
					}

					foreach (var gameDesc in gameData.Descriptions)
					{
						// With Localization present, only descriptions in the selected language
						// are fetched; without it, every language is fetched.
						if (Localization.HasInstance && gameDesc.Language != Localization.SelectedLanguage)
							continue;

						if (IsAppExistInMedia(gameData.Name))
						{
							if (!string.IsNullOrEmpty(gameData.Name) && IsValidFileName(gameData.Name))
							{
								string imageUrl = gameDesc.SmallBannerImageUrl;

								// Each file is fetched only when it is absent on disk, so a rerun
								// skips whatever earlier runs saved.
								if (!string.IsNullOrEmpty(imageUrl) &&
									!System.IO.File.Exists(GetSmallBannerImageFile(gameData.Name, gameDesc.Language)))
								{
									using (WWW imageWWW = new WWW(imageUrl))
									{
										yield return imageWWW;

										if (!string.IsNullOrEmpty(imageWWW.error))
										{
											print(imageWWW.error);
											_IsDownloadCompleted = false;
										}
										else
										{
											Texture2D texture = imageWWW.texture;
											if (texture != null)
											{
												// A failure to save the texture also marks the run
												// incomplete.
												if (!Utility.SaveTextureToFile(texture, GetSmallBannerImageFile(gameData.Name, gameDesc.Language)))
													_IsDownloadCompleted = false;
											}
											else
											{
												_IsDownloadCompleted = false;
											}
										}
									}
								}

								if (Landscape)
								{
									imageUrl = gameDesc.LandscapeImageUrl;

									if (!string.IsNullOrEmpty(imageUrl) &&
										!System.IO.File.Exists(GetLandscapeImageFile(gameData.Name, gameDesc.Language)))
									{
										using (WWW imageWWW = new WWW(imageUrl))
										{
											yield return imageWWW;

											if (!string.IsNullOrEmpty(imageWWW.error))
											{
												print(imageWWW.error);
												_IsDownloadCompleted = false;
											}
											else
											{
												Texture2D texture = imageWWW.texture;
												if (texture != null)
												{
													if (!Utility.SaveTextureToFile(texture, GetLandscapeImageFile(gameData.Name, gameDesc.Language)))
														_IsDownloadCompleted = false;
												}
												else
												{
													_IsDownloadCompleted = false;
												}
											}
										}
									}
								}

								if (Portrait)
								{
									imageUrl = gameDesc.PortraitImageUrl;

									if (!string.IsNullOrEmpty(imageUrl) &&
										!System.IO.File.Exists(GetPortraitImageFile(gameData.Name, gameDesc.Language)))
									{
										using (WWW imageWWW = new WWW(imageUrl))
										{
											yield return imageWWW;

											if (!string.IsNullOrEmpty(imageWWW.error))
											{
												print(imageWWW.error);
												_IsDownloadCompleted = false;
											}
											else
											{
												Texture2D texture = imageWWW.texture;
												if (texture != null)
												{
													if (!Utility.SaveTextureToFile(texture, GetPortraitImageFile(gameData.Name, gameDesc.Language)))
														_IsDownloadCompleted = false;
												}
												else
												{
													_IsDownloadCompleted = false;
												}
											}
										}
									}
								}

								imageUrl = gameDesc.MovieUrl;

								if (!string.IsNullOrEmpty(imageUrl) &&
									!System.IO.File.Exists(GetMovieFile(gameData.Name, gameDesc.Language)))
								{
									using (WWW movieWWW = new WWW(imageUrl))
									{
										yield return movieWWW;

										// An error marks the run incomplete, but a movie body
										// under 1024 bytes is dropped without doing so.
										if (!string.IsNullOrEmpty(movieWWW.error))
										{
											print(movieWWW.error);
											_IsDownloadCompleted = false;
										}
										else if (movieWWW.bytes.Length >= 1024)
										{
											string fp = GetMovieFile(gameData.Name, gameDesc.Language);
											if (System.IO.File.Exists(fp))
												System.IO.File.Delete(fp);

											Utility.CreateDirectory(fp);
											System.IO.File.WriteAllBytes(fp, movieWWW.bytes);
										}
									}
								}
							}
						}
					}
				}
			}

			if (!_IsDownloadCompleted)
			{
				// Any failure schedules a new run through Begin(200, true). Update starts that run
				// once the timer is over and no stop was requested.
				_RetryTW.Begin(200, true);
			}
			else if (Debug.isDebugBuild)
			{
				print("Download Advertisments Completed");
			}

			// Cleared last, so StartDownload and Update treat the run as active until all media
			// have been handled.
			_IsDownloading = false;
			yield return null;
		}

		/// <summary>
		/// Returns the first description in the given language for the first app with that name,
		/// searching only _LocalAdData.
		/// </summary>
		private AdvertisementData.AppDescription FindDescription(string gameName, Localization.Language language)
		{
			if (_LocalAdData != null && _LocalAdData.Apps != null)
			{
				foreach (var app in _LocalAdData.Apps)
				{
					if (app.Name == gameName)
					{
						if (app.Descriptions != null)
						{
							foreach (var desc in app.Descriptions)
							{
								if (desc.Language == language)
								{
									return desc;
								}
							}
						}
					}
				}
			}
			return null;
		}

		private AdvertisementData.App FindApp(AdvertisementData gl, string name)
		{
			// Expects gl.Apps to be non-null, which Validate ensures for the lists this class
			// loads.
			foreach (var app in gl.Apps)
			{
				if (app.Name == name)
				{
					return app;
				}
			}
			return null;
		}

		private ViewedApps.App FindViewedApp(string name)
		{
			if (_ViewedApps != null && _ViewedApps.Apps != null)
			{
				foreach (var app in _ViewedApps.Apps)
				{
					if (app.Name == name)
					{
						return app;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An app is ignored when one of its identifiers equals this application's own identifier,
		/// when the current UTC time falls outside [StartDate, EndDate], or once it was viewed
		/// MaxViewCount times (0 = no limit). UniversalTime is preferred over the device clock when
		/// present.
		/// </summary>
		private bool IsAppIgnored(string gameName)
		{
			if (_LocalAdData != null)
			{
				var app = FindApp(_LocalAdData, gameName);
				if (app != null)
				{
					if (IdentifierExist(app.Identifiers, Application.identifier))
						return true;

					var current = System.DateTime.Now.ToUniversalTime();
					if (UniversalTime.Instance != null)
						current = UniversalTime.Instance.Now;

					if (current < app.StartDate.ToSystem() || current > app.EndDate.ToSystem())
						return true;

					if (app.MaxViewCount > 0 && app.MaxViewCount <= GetAppViewCount(gameName))
						return true;
				}
			}
			return false;
		}

		bool IdentifierExist(AdvertisementData.Identifier[] identifiers, string identifier)
		{
			foreach (var item in identifiers)
			{
				if (item.Id == identifier)
					return true;
			}

			return false;
		}

		private bool IsAppViewed(string gameName)
		{
			var viewedApp = FindViewedApp(gameName);
			return (viewedApp != null);
		}

		private int GetAppViewCount(string gameName)
		{
			var viewedApp = FindViewedApp(gameName);
			if (viewedApp != null)
				return viewedApp.Count;
			return 0;
		}

		/// <summary>
		/// Adds one view for the showing app. An existing entry's Count goes up by one; otherwise
		/// the array grows by one, with a new entry holding only the name. In either case the
		/// counts are saved and the report flag is raised.
		/// </summary>
		private void SetAsViewed()
		{
			if (_ShowingApp == null)
			{
				return;
			}

			var app = FindViewedApp(_ShowingApp.Name);
			if (app != null)
			{
				app.Count++;
				SaveViewedApps(true);
			}
			else if (_ViewedApps != null)
			{
				if (_ViewedApps.Apps == null)
				{
					_ViewedApps.Apps = new ViewedApps.App[0];
				}

				var viewedApps = _ViewedApps.Apps;
				var newViewedApps = new ViewedApps.App[viewedApps.Length + 1];
				Array.Copy(viewedApps, newViewedApps, viewedApps.Length);

				newViewedApps[newViewedApps.Length - 1] = new ViewedApps.App()
				{
					Name = _ShowingApp.Name,
				};

				_ViewedApps.Apps = newViewedApps;
				SaveViewedApps(true);
			}
		}

		public void Next()
		{
			// Does nothing without a list or a matched media, leaving _ShowingApp as it is.
			if (_LocalAdData == null || _LocalAdData.Apps == null || _LocalAdData.Apps.Length == 0 || _Media == null)
				return;

			if (_ShowingApp != null)
			{
				var last = _ShowingApp;
				// An IndexOf result of -1 is clamped to 0, so an app no longer in the list
				// restarts the scan from the front.
				var startIndex = Mathf.Max(0, _LocalAdData.Apps.IndexOf(_ShowingApp));
				var index = startIndex + 1;
				if (index >= _LocalAdData.Apps.Length)
					index = 0;
				
				// Scans forward with wrap-around and stops before startIndex; for example, with 3
				// apps and index 2 showing, it tries 0 and then 1.
				while (index != startIndex)
				{
					var app = _LocalAdData.Apps[index];
					if (IsAppReadyToShow(app))
					{
						_ShowingApp = app;
						break;
					}

					index++;
					if (index >= _LocalAdData.Apps.Length)
						index = 0;
				}

				// If no other app is ready, the current app stays when it is still ready and is
				// cleared otherwise.
				if (last == _ShowingApp && !IsAppReadyToShow(_ShowingApp))
					_ShowingApp = null;
			}
			else
			{
				// With nothing showing, the first ready app from the front is taken.
				for (int i = 0; i < _LocalAdData.Apps.Length; i++)
				{
					if (IsAppReadyToShow(_LocalAdData.Apps[i]))
					{
						_ShowingApp = _LocalAdData.Apps[i];
						break;
					}
				}
			}

			// With OnePerRun set, the chosen app is recorded, so IsAppReadyToShow rejects it for
			// the rest of the run.
			if (_Media.OnePerRun && _ShowingApp != null & !_ShowedApps.Contains(_ShowingApp))
				_ShowedApps.Add(_ShowingApp);

			if (_ShowingApp != null)
			{
				// Persisted so that the next launch's LoadAppData resumes after this app.
				LastViewedIndex = _LocalAdData.Apps.IndexOf(_ShowingApp);
			}
		}

		/// <summary>
		/// Reads _Media without a check, relying on Next having confirmed it is non-null before
		/// calling.
		/// </summary>
		private bool IsAppReadyToShow(AdvertisementData.App app)
		{
			if (!IsValidFileName(app.Name))
				return false;

			if (!IsAppExistInMedia(app.Name))
				return false;

			if (IsAppIgnored(app.Name))
				return false;

			if (_Media.OnePerRun && _ShowedApps.Contains(app))
				return false;

			if (app.CheckInstall)
			{
				// AndroidUtil.PackageExists receives all of the app's identifier ids, and a true
				// result hides the app.
				if (AndroidUtil.PackageExists(GetIdentifiers(app.Identifiers)))
				{
					return false;
				}
			}

			// Looks up the selected-language description first and falls back to Persian, so an
			// app with neither is never ready.
			var gameDesc = GetDescription(app.Name);
			if (gameDesc == null)
				return false;

			// Requires the cached image for the current orientation. A square screen is neither
			// portrait nor landscape, so it needs no image.
			if (IsPortrait && !System.IO.File.Exists(GetPortraitImageFile(app.Name, gameDesc.Language)))
				return false;

			if (IsLandscape && !System.IO.File.Exists(GetLandscapeImageFile(app.Name, gameDesc.Language)))
				return false;

			return true;
		}

		private AdvertisementData.AppDescription GetDescription(string gameName)
		{
			AdvertisementData.AppDescription gameDesc = null;
			if (Localization.HasInstance)
			{
				gameDesc = FindDescription(gameName, Localization.SelectedLanguage);
			}

			if (gameDesc == null)
			{
				gameDesc = FindDescription(gameName, Localization.Language.Persian);
			}

			return gameDesc;
		}

		private string[] GetIdentifiers(AdvertisementData.Identifier[] identifiers)
		{
			var res = new string[identifiers.Length];
			for (int i = 0; i < identifiers.Length; i++)
			{
				res[i] = identifiers[i].Id;
			}
			return res;
		}

		public bool IsAvailable
		{
			get
			{
				// True whenever Next left an app to offer.
				return _ShowingApp != null;
			}
		}

		public bool HasMovie
		{
			get
			{
				if (_ShowingApp != null)
				{
					var gameDesc = GetDescription(_ShowingApp.Name);
					if (gameDesc != null)
					{
						// True only when the description has a MovieUrl and the movie file has
						// been downloaded.
						if (!string.IsNullOrEmpty(gameDesc.MovieUrl))
						{
							var movieFile = GetMovieFile(_ShowingApp.Name, gameDesc.Language);
							if (System.IO.File.Exists(movieFile))
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		public void PlayMovie()
		{
			if (_ShowingApp != null)
			{
				var gameDesc = GetDescription(_ShowingApp.Name);
				if (gameDesc != null)
				{
					if (!string.IsNullOrEmpty(gameDesc.MovieUrl))
					{
						var movieFile = GetMovieFile(_ShowingApp.Name, gameDesc.Language);
						if (System.IO.File.Exists(movieFile))
						{
							// The control mode is Hidden until the app has an entry in the viewed
							// list, and Minimal after that.
							Handheld.PlayFullScreenMovie(movieFile, Color.black,
								IsAppViewed(_ShowingApp.Name) ? FullScreenMovieControlMode.Minimal : FullScreenMovieControlMode.Hidden, 
								FullScreenMovieScalingMode.AspectFit);
						}
					}
				}
			}
		}
		
		public string GetAppName()
		{
			if (_ShowingApp != null)
				return _ShowingApp.Name;

			return string.Empty;
		}

		public Texture2D GetAppImage()
		{
			if (_ShowingApp != null)
			{
				var gameDesc = GetDescription(_ShowingApp.Name);
				if (gameDesc != null)
				{
					Texture2D image = null;

					// Tries the current orientation's image first, then the other orientation if
					// its flag allows, then the small banner. A square screen takes the portrait
					// path.
					if (IsLandscape)
					{
						image = Utility.LoadTexture(GetLandscapeImageFile(_ShowingApp.Name, gameDesc.Language));
						if (image == null && Portrait)
						{
							image = Utility.LoadTexture(GetPortraitImageFile(_ShowingApp.Name, gameDesc.Language));
						}
					}
					else
					{
						image = Utility.LoadTexture(GetPortraitImageFile(_ShowingApp.Name, gameDesc.Language));
						if (image == null && Landscape)
						{
							image = Utility.LoadTexture(GetLandscapeImageFile(_ShowingApp.Name, gameDesc.Language));
						}
					}

					if (image == null)
						image = GetSmallBannerImage();

					return image;
				}
			}
			return null;
		}

		public Texture2D GetSmallBannerImage()
		{
			if (_ShowingApp != null)
			{
				var gameDesc = GetDescription(_ShowingApp.Name);
				if (gameDesc != null)
				{
					return Utility.LoadTexture(GetSmallBannerImageFile(_ShowingApp.Name, gameDesc.Language));
				}
			}
			return null;
		}
		
		public string AppTitle
		{
			get
			{
				if (_ShowingApp != null)
				{
					var gameDesc = GetDescription(_ShowingApp.Name);
					if (gameDesc != null && !string.IsNullOrEmpty(gameDesc.Title))
					{
						// Persian titles with Pinglish set pass through Persian.Convert before
						// they are returned.
						if (gameDesc.Language == Localization.Language.Persian && gameDesc.Pinglish)
						{
							return Persian.Convert(gameDesc.Title);
						}
						else
						{
							return gameDesc.Title;
						}
					}
				}
				return string.Empty;
			}
		}

		public string AppDescription
		{
			get
			{
				if (_ShowingApp != null)
				{
					var gameDesc = GetDescription(_ShowingApp.Name);
					if (gameDesc != null && !string.IsNullOrEmpty(gameDesc.Description))
					{
						if (gameDesc.Language == Localization.Language.Persian && gameDesc.Pinglish)
						{
							return Persian.Convert(gameDesc.Description);
						}
						else
						{
							return gameDesc.Description;
						}
					}
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// The identifier is chosen in this order: one for the media's market, then the app's first
		/// identifier, then Bazaar. The page opened depends on the description's LinkType. With no
		/// identifier, or no media (an app restored before one matched), the products page opens.
		/// </summary>
		public void OpenPage()
		{
			if (_ShowingApp != null && _Media != null)
			{
				var gameIdentifier = FindIdentifier(_Media.Market);
				if (gameIdentifier == null && _ShowingApp.Identifiers.Length > 0)
				{
					gameIdentifier = _ShowingApp.Identifiers[0];
				}
				
				if (gameIdentifier == null)
				{
					gameIdentifier = FindIdentifier(MarketType.Bazaar);
				}

				if (gameIdentifier != null)
				{
					var gameDesc = GetDescription(_ShowingApp.Name);
					if (gameDesc != null)
					{
						switch (gameDesc.LinkType)
						{
							case LinkType.GlobalApp:
								MarketUtility.OpenPageGlobal(gameIdentifier.Id);
								break;
							case LinkType.App:
								MarketUtility.OpenPage(gameIdentifier.Id, gameIdentifier.Market);
								break;
							case LinkType.Developer:
								MarketUtility.OpenDeveloperPage(_Media.DeveloperName, gameIdentifier.Market);
								break;
							default:
								if (gameDesc != null && !string.IsNullOrEmpty(gameDesc.Webpage))
								{
									Application.OpenURL(gameDesc.Webpage);
								}
								else
								{
									MarketUtility.OpenPageGlobal(gameIdentifier.Id);
								}
								break;
						}
					}
				}
				else
				{
					ShowProductsPage();
				}
			}
			else
			{
				ShowProductsPage();
			}
			// Counts a view on every call, whichever page was opened. With no showing app,
			// SetAsViewed does nothing.
			SetAsViewed();
		}

		AdvertisementData.Identifier FindIdentifier(MarketType market)
		{
			// Reads _ShowingApp without a null check; OpenPage calls this only after checking
			// _ShowingApp.
			foreach (var item in _ShowingApp.Identifiers)
			{
				if (item.Market == market)
					return item;
			}
			return null;
		}

		public void ShowProductsPage()
		{
			string url = null;
			// Uses the same language fallback as GetDescription; when no page matches, nothing is
			// opened.
			if (Localization.HasInstance)
			{
				url = FindUrl(Localization.SelectedLanguage);
			}

			if (url == null)
			{
				url = FindUrl(Localization.Language.Persian);
			}

			if (url != null)
			{
				Application.OpenURL(url);
			}
		}

		private string FindUrl(Localization.Language language)
		{
			if (_LocalAdData != null && _LocalAdData.Pages != null)
			{
				foreach (var item in _LocalAdData.Pages)
				{
					if (item.Language == language)
					{
						return item.Adress;
					}
				}
			}
			return null;
		}
		
		public bool OpenDeveloperPage()
		{
			// Returns false when no media matched or when its DeveloperName is empty.
			if (_Media != null && !string.IsNullOrEmpty(_Media.DeveloperName))
			{
				MarketUtility.OpenDeveloperPage(_Media.DeveloperName, _Media.Market);
				return true;
			}
			return false;
		}

		public MarketType Market
		{
			get
			{
				return (_Media == null) ? MarketType.Global : _Media.Market;
			}
		}

		public static bool IsPortrait 
		{
			get
			{
				// A width equal to the height makes both IsPortrait and IsLandscape false.
				return Screen.width < Screen.height;
			}
		}
		
		public static bool IsLandscape
		{
			get
			{
				return Screen.height < Screen.width;
			}
		}

		public string AppListSaveFilePath
		{
			get
			{
				// With a matched media, the list file is named after its AppId; for example, AppId
				// x1 gives x1.xml. Otherwise the shared AppList.xml path is used.
				if (_Media != null && IsValidFileName(_Media.AppId))
				{
					return Utility.GetFilePath(string.Format("{0}.xml", _Media.AppId));
				}
				else
				{
					return Utility.GetFilePath("AppList.xml");		
				}
			}
		}
		
		private static bool IsValidFileName(string name)
		{
			// Null counts as valid. A name containing any character from
			// Path.GetInvalidFileNameChars, such as '/', fails.
			return name == null || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
		}

		public static string GetPortraitImageFile(string fileName, Localization.Language language)
		{
			// Cache names add an orientation letter and the language's enum name; for example, an
			// app named Racer in Persian gets the suffix _P_Persian. The markers _L_, _S_ and _V_
			// stand for landscape, small banner and movie.
			return Utility.GetImageFile(fileName, "_P_"+language.ToString());
		}

		public static string GetLandscapeImageFile(string fileName, Localization.Language language)
		{
			return Utility.GetImageFile(fileName, "_L_"+language.ToString());
		}

		public static string GetSmallBannerImageFile(string fileName, Localization.Language language)
		{
			return Utility.GetImageFile(fileName, "_S_"+language.ToString());
		}

		public static string GetMovieFile(string fileName, Localization.Language language)
		{
			return Utility.GetMovieFile(fileName, "_V_" + language.ToString());
		}

		class AppComparer : IComparer<AdvertisementData.App>
		{
			public int Compare(AdvertisementData.App x, AdvertisementData.App y)
			{
				// The arguments are swapped, so a higher Priority sorts before a lower one.
				return y.Priority.CompareTo(x.Priority);
			}
		}

		public void PostViewedApps()
		{
			// Missing settings are only logged; the only thing that prevents a new post is one
			// already in progress.
			if (string.IsNullOrEmpty(PostViewUrl))
			{
				Debug.LogError("PostViewUrl is invalid");
			}

			if (string.IsNullOrEmpty(HashSecurity))
			{
				Debug.LogError("HashSecurity is invalid");
			}

			if (string.IsNullOrEmpty(MediaId))
			{
				Debug.LogError("MediaId is invalid");
			}
			
			if (_IsPostingViewedApps)
				return;

			StartCoroutine(PostViewed());
		}

		string GetViewedAppString()
		{
			if (_ViewedApps == null)
				return string.Empty;

			// Flattens the counts into name and count pairs before calling Serialize; for example,
			// A viewed 2 times and B once give A, 2, B, 1.
			var list = new List<string>();
			foreach (var item in _ViewedApps.Apps)
			{
				list.Add(item.Name);
				list.Add(item.Count.ToString());
			}

			return list.ToArray().Serialize();
		}

		bool _IsPostingViewedApps = false;
		IEnumerator PostViewed()
		{
			_IsPostingViewedApps = true;

			// The hash input is the serialized counts, then the market media id, then
			// HashSecurity, and the MD5 result is lowercased. The form carries the counts, the id
			// and the hash, but never HashSecurity.
			var str = GetViewedAppString();
			str += _MarketMediaId;
			str += HashSecurity;

			var hash = Skill.Framework.Utility.GenerateMD5(str).ToLower();

			var form = new WWWForm();
			form.AddField("id", SystemInfo.deviceUniqueIdentifier);
			form.AddField("media", _MarketMediaId);
			form.AddField("result", GetViewedAppString());
			form.AddField("hash", hash);

			using (WWW www = new WWW(PostViewUrl, form))
			{
				yield return www;
				// Only a reply with no error and with empty or "success" text clears the modified
				// flag; otherwise a later timer check posts again.
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.Log("post view error: " + www.error);
				}
				else if (!string.IsNullOrEmpty(www.text) && www.text != "success")
				{
					Debug.Log("post view result: " + www.text);
				}
				else
				{
					IsViewModified = false;
				}
			}

			// Cleared after every outcome, so Update and PostViewedApps can start the next post.
			_IsPostingViewedApps = false;
		}
	}
}

/*
 * Drives a self-hosted full-screen video interstitial: it keeps a persisted list of videos,
 * refreshes it from a server XML feed, picks a video to play, and reports each completed view back
 * to the server. Awake loads the saved list and Start schedules the first fetch. Update then polls
 * two timers, one that starts the list fetch and one that starts the success post. The fetch and
 * the post share the _IsDownloading flag, so only one request runs at a time. Video and image
 * files are fetched through FileDownloader, and playing and reporting go through ShowVideo,
 * Success and PostSuccess.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.Plugins;
using DateTime = System.DateTime;

namespace Skill.ServerControl
{
	public abstract class CustomInterstitialManager : MonoBehaviour
	{
		/// <summary>
		/// If left empty, Start fills this from AppSetting. MergeInterstitials keeps only videos
		/// whose AppIds contain it or its market form.
		/// </summary>
		public string MediaId;

		public CustomInterstitialBannerView BannerView;

		public string GetUrl = @"http://www.games.example/gamedata/videoadvs/custominterstitial.xml?";
		public string PostUrl = @"http://www.games.example/gamedata/videoadvs/postcustomintresult.php";

		/// <summary>
		/// Market-specific form of MediaId built in Start. It is matched against AppIds and sent as
		/// "gameid" and as part of the hash in the success post.
		/// </summary>
		private string _MarketMediaId;

		/// <summary>
		/// Shared busy flag for both TryAgain and PostSuccessCoroutine. Update and PostSuccess
		/// check it so a list fetch and a success post never overlap.
		/// </summary>
		private bool _IsDownloading;
		private bool _IsDownloadCompleted;
		private TimeWatch _RetryTW;

		/// <summary>
		/// Current video list and the queue of unreported successes, loaded in Awake and written
		/// back by SaveData whenever it is dirty.
		/// </summary>
		private CustomInterstitialData _Data;

		/// <summary>
		/// Started by Success (0.2 s) and by PostSuccessCoroutine (300 s) while reports are still
		/// pending. Update posts when it is over.
		/// </summary>
		private TimeWatch _RetryPostTW;

		private bool _IsShowingVideo;

		#region Security

		/// <summary>
		/// Subclasses supply this string, which is appended to the hash text in
		/// PostSuccessCoroutine.
		/// </summary>
		public abstract string Security { get; }

		#endregion

		#region Singleton  

		public static CustomInterstitialManager Instance
		{
			get;
			private set;
		}

		#endregion

		#region Data

		protected CustomInterstitialManager()
		{
		}

		/// <summary>
		/// Replaces null arrays and null entries with empty ones so later code can loop over Videos
		/// and SuccessVidoeIds without null checks.
		/// </summary>
		private void Validate(CustomInterstitialData data)
		{
			if (data.Videos == null)
			{
				data.Videos = new CustomInterstitialData.InterstitialVideo[0];
			}
			if (data.SuccessVidoeIds == null)
			{
				data.SuccessVidoeIds = new int[0];
			}

			for (int i = 0; i < data.Videos.Length; i++)
			{
				if (data.Videos[i] == null)
				{
					data.Videos[i] = new CustomInterstitialData.InterstitialVideo();
				}
				Validate(data.Videos[i]);
			}
		}
		private void Validate(CustomInterstitialData.InterstitialVideo video)
		{
			if (video.VideoUrl == null)
			{
				video.VideoUrl = string.Empty;
			}
			if (video.ImageUrl == null)
			{
				video.ImageUrl = string.Empty;
			}
			if (video.VideoFileName == null)
			{
				video.VideoFileName = string.Empty;
			}
			if (video.ImageFileName == null)
			{
				video.ImageFileName = string.Empty;
			}
			if (video.Link == null)
			{
				video.Link = string.Empty;
			}
			if (video.Markets == null)
			{
				video.Markets = new MarketType[0];
			}
			if (video.Name == null)
			{
				video.Name = string.Empty;
			}
			if(video.Identifiers == null)
			{
				video.Identifiers = new string[0];
			}
			// Resets a last-view time that is earlier than the minimum year to DateTime.MinValue.
			// A new video then passes any DayInterval check in SelectVideoToShow.
			if (video.LastViewTime.Year < DateTime.MinValue.Year)
			{
				video.LastViewTime = new Skill.Framework.IO.DateTime(DateTime.MinValue);
			}
		}

		private static string CustomInterstitialListFilePath
		{
			get
			{
				return Utility.GetFilePath("custominterstitial.xml");
			}
		}

		/// <summary>
		/// Validate runs before loading so defaults exist, and again after loading because the
		/// saved file may leave arrays null. A read error falls back to an empty list.
		/// </summary>
		private void LoadData()
		{
			_Data = new CustomInterstitialData();
			Validate(_Data);

			if (File.Exists(CustomInterstitialListFilePath))
			{
				try
				{
					SaveUtil.LoadFromXmlFile(_Data, CustomInterstitialListFilePath);
				}
				catch (System.Exception e)
				{
					_Data = new CustomInterstitialData();
					Debug.LogException(e);
				}
			}
			Validate(_Data);
		}

		/// <summary>
		/// Writes only when something changed. The old file is deleted before writing, and the data
		/// is marked clean afterwards, so repeated calls do nothing until the next change.
		/// </summary>
		public void SaveData()
		{
			if (_Data != null && _Data.IsDirty)
			{
				string filePath = CustomInterstitialListFilePath;
				string dir = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}

				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}

				SaveUtil.SaveToXmlFile(_Data, filePath);
				_Data.SetAsClean();
			}
		}

		#endregion

		/// <summary>
		/// The first instance becomes the singleton and survives scene loads, and any later
		/// duplicate destroys itself. A missing BannerView throws after Instance has already been
		/// set.
		/// </summary>
		private void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
				_IsDownloading = false;

				DontDestroyOnLoad(gameObject);
				LoadData();

				if (BannerView != null)
				{
					BannerView.gameObject.SetActive(false);
				}
				else
				{
					throw new MissingReferenceException("BannerView is not valid");
				}
			}
			else
			{
				Destroy(gameObject);
			}
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
		/// <summary>
		/// The first fetch is scheduled 3 seconds after start. A FileDownloader is added if none
		/// exists, because LoadVideo queues files through FileDownloader.AddFile, which only logs
		/// an error when there is no instance.
		/// </summary>
		protected virtual void Start()
		{
			if (string.IsNullOrEmpty(MediaId))
			{
				if (AppSetting.Instance != null)
				{
					MediaId = AppSetting.Instance.AppId;
				}
			}
			if (string.IsNullOrEmpty(MediaId))
			{
				UnityEngine.Debug.LogError("MediaId is invalid");
			}
			else if (AppSetting.Instance != null)
			{
				_MarketMediaId = AppSetting.Instance.CreateMarketId(MediaId);
			}
			_IsDownloading = false;
			_RetryTW.Begin(3f);

			if (FileDownloader.Instance == null)
			{
				gameObject.AddComponent<FileDownloader>();
			}
		}
		/// <summary>
		/// The fetch timer wins over the post. The pending success queue is posted only when
		/// neither timer holds work back and no request is running.
		/// </summary>
		private void Update()
		{
			if (_RetryTW.IsEnabledAndOver && !_IsDownloading)
			{
				_RetryTW.End();

				StartCoroutine(TryAgain());
			}
			else if (_RetryPostTW.IsOver && _RetryTW.IsOver && !_IsDownloading)
			{
				_RetryPostTW.End();

				if (_Data.SuccessVidoeIds.Length > 0)
				{
					PostSuccess();
				}
			}
		}
		/// <summary>
		/// _IsDownloadCompleted starts true and any error, empty response or parse failure clears
		/// it. A failure retries after 200 s. A success does not restart the timer, so the list is
		/// fetched once per run.
		/// </summary>
		private IEnumerator TryAgain()
		{
			_IsDownloading = true;
			_IsDownloadCompleted = true;

			WWW www = new WWW(GetUrl);
			yield return www;

			if (www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					print(www.error);
					_IsDownloadCompleted = false;
				}
				else if (www.bytesDownloaded > 0 && www.bytes != null)
				{
					try
					{
						CustomInterstitialData data = new CustomInterstitialData();
						SaveUtil.LoadFromXmlContent(data, www.text);
						Validate(data);
						MergeInterstitials(data);
						SaveData();
					}
					catch (Exception e)
					{
						Debug.Log(e.Message);
						_IsDownloadCompleted = false;
					}
				}
				else
				{
					_IsDownloadCompleted = false;
				}
			}
			www.Dispose();

			if (!_IsDownloadCompleted)
			{
				_RetryTW.Begin(200f, true);
			}
			else if (Debug.isDebugBuild)
			{
				print("Download custom interstitial completed");
			}

			_IsDownloading = false;
			yield return null;
		}

		/// <summary>
		/// Rebuilds the video list from the feed. Entries with bad paths, other app ids or other
		/// markets are dropped, and so are videos that are no longer in the feed.
		/// </summary>
		private void MergeInterstitials(CustomInterstitialData newData)
		{
			if (newData == null)
			{
				return;
			}
			if (newData.Videos == null)
			{
				return;
			}
			Validate(newData);
			if (_Data == null)
			{
				_Data = new CustomInterstitialData();
				Validate(_Data);
			}

			List<CustomInterstitialData.InterstitialVideo> keptVideos = new List<CustomInterstitialData.InterstitialVideo>();

			foreach (var it in newData.Videos)
			{
				if (!IsRelativeLocalPath(it.Directory, true) || !IsRelativeLocalPath(it.VideoFileName, false) || !IsRelativeLocalPath(it.ImageFileName, false))
				{
					continue;
				}
				if (ArrayUtil.Contains<string>(it.AppIds, MediaId) || ArrayUtil.Contains<string>(it.AppIds, _MarketMediaId))
				{
					if (ArrayUtil.Contains<MarketType>(it.Markets, AppSetting.Instance.Market))
					{
						// Carries the view count and last view time over by Id, so a refresh does
						// not reset a video's limits.
						CustomInterstitialData.InterstitialVideo oldData = FindVideo(it.Id);

						if (oldData != null)
						{
							it.SuccessCount = oldData.SuccessCount;
							it.LastViewTime = oldData.LastViewTime;
						}

						keptVideos.Add(it);
					}
				}
			}
			_Data.Videos = keptVideos.ToArray();
		}

		/// <summary>
		/// Accepts empty paths. It rejects invalid characters, rooted paths and any ".." segment,
		/// and rejects subfolders unless allowSubfolders is set, so "a/b.mp4" fails as a file name
		/// but passes as a directory.
		/// </summary>
		private static bool IsRelativeLocalPath(string path, bool allowSubfolders)
		{
			if (string.IsNullOrEmpty(path))
			{
				return true;
			}
			if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || Path.IsPathRooted(path))
			{
				return false;
			}
			string[] parts = path.Split('/', '\\');
			if (!allowSubfolders && parts.Length > 1)
			{
				return false;
			}
			foreach (string part in parts)
			{
				if (part == "..")
				{
					return false;
				}
			}
			return true;
		}

		private CustomInterstitialData.InterstitialVideo FindVideo(int id)
		{
			foreach (var video in _Data.Videos)
			{
				if (video.Id == id)
				{
					return video;
				}
			}
			return null;
		}
		/// <summary>
		/// A video qualifies when it is enabled, matches the selected language, is under ShowCount
		/// views, is at least DayInterval days past its last view, and none of its Identifiers
		/// packages is installed.
		/// </summary>
		private CustomInterstitialData.InterstitialVideo SelectVideoToShow()
		{
			CustomInterstitialData.InterstitialVideo selectedVideo = null;
			if (_Data != null && _Data.Videos != null && _Data.Videos.Length > 0)
			{
				for (int i = 0; i < _Data.Videos.Length; i++)
				{
					if (_Data.Videos[i].Enable)
					{
						if (Localization.HasInstance && Localization.SelectedLanguage != _Data.Videos[i].Language)
						{
							continue;
						}

						if (_Data.Videos[i].SuccessCount < _Data.Videos[i].ShowCount)
						{
							if ((DateTime.Now - _Data.Videos[i].LastViewTime.ToSystem()).TotalDays < _Data.Videos[i].DayInterval)
								continue;

							if (_Data.Videos[i].Identifiers != null && _Data.Videos[i].Identifiers.Length > 0)
							{
								if (AndroidUtil.PackageExists(_Data.Videos[i].Identifiers))
									continue;
							}

							// Picks the lowest SuccessCount, and on a tie keeps the earlier entry.
							// Counts 2, 0, 0 select the second video.
							if (selectedVideo == null || _Data.Videos[i].SuccessCount < selectedVideo.SuccessCount)
							{
								selectedVideo = _Data.Videos[i];

							}
						}
					}
				}
			}
			return selectedVideo;
		}

		public bool IsAnyVideoAvailable
		{
			get
			{
				return SelectVideoToShow() != null;
			}
		}
		/// <summary>
		/// Ready only when both the video and the image of the selected video exist on disk.
		/// </summary>
		public bool IsVideoReadyToShow
		{
			get
			{
				CustomInterstitialData.InterstitialVideo video = SelectVideoToShow();
				if (video != null)
				{
					string path = Utility.GetRootPath(video.Directory, video.VideoFileName);
					string imagePath = Utility.GetRootPath(video.Directory, video.ImageFileName);
					return File.Exists(path) && File.Exists(imagePath);
				}
				return false;
			}
		}
		/// <summary>
		/// Queues only the missing files. FileDownloader adds them to its list on a later Update
		/// and downloads them. Returns true whenever a video is selected, even if nothing was
		/// queued.
		/// </summary>
		public bool LoadVideo()
		{
			CustomInterstitialData.InterstitialVideo video = SelectVideoToShow();
			if (video != null)
			{
				string path = Utility.GetRootPath(video.Directory, video.VideoFileName);
				if (!File.Exists(path))
				{
					FileDownloader.AddFile(video.VideoFileName, video.VideoUrl, path);
				}

				string imagePath = Utility.GetRootPath(video.Directory, video.ImageFileName);
				if (!File.Exists(imagePath))
				{
					FileDownloader.AddFile(video.ImageFileName, video.ImageUrl, imagePath);
				}

				return true;
			}
			return false;
		}
		public void WaitForLoadVideo(float maxDuration, Action<bool> result)
		{
			StartCoroutine(WaitForLoadVideoCoroutine(maxDuration, result));
		}

		/// <summary>
		/// Checks every 0.5 s, and time grows only after a failed check. With maxDuration 5, a file
		/// that is ready on the tenth check still gives true, and never ready gives false after
		/// about 5 s.
		/// </summary>
		private IEnumerator WaitForLoadVideoCoroutine(float maxDuration, Action<bool> result)
		{
			float time = 0;
			while (time < maxDuration)
			{
				yield return new WaitForSeconds(0.5f);
				if (IsVideoReadyToShow)
				{
					break;
				}
				time += 0.5f;
			}

			result.Invoke(time < maxDuration);
		}

		/// <summary>
		/// A second call while a video is playing answers false at once instead of starting another
		/// playback.
		/// </summary>
		public void ShowVideo(Action<bool> result)
		{
			if (!_IsShowingVideo)
			{
				StartCoroutine(ShowVideoCoroutine(result));
			}
			else if(result != null)
			{
				result.Invoke(false);
			}
		}
		private IEnumerator ShowVideoCoroutine(Action<bool> result)
		{
			_IsShowingVideo = true;

			CustomInterstitialData.InterstitialVideo video = SelectVideoToShow();
			if (video != null)
			{
				// The banner state is saved and the banner hidden for playback. It is restored
				// here on failure, or handed to BannerView.Show on success.
				bool bannerEnable = BannerAdManager.IsBannerEnable;
				BannerAdManager.DisableBanner();

				string path = Utility.GetRootPath(video.Directory, video.VideoFileName);

				DateTime timeBeforeVideo = DateTime.UtcNow;

				Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Hidden,FullScreenMovieScalingMode.AspectFit);
				// Time is paused for a short real-time wait after the play call, then the previous
				// time scale is restored.
				float savedTimeScale = Time.timeScale;
				Time.timeScale = 0;
				yield return new WaitForSecondsRealtime(0.1f);
				Time.timeScale = savedTimeScale;

				DateTime timeAfterVideo = DateTime.UtcNow;

				// The play counts as watched if the elapsed wall time exceeds Duration minus a
				// margin of 1.5 s or 5 %, whichever is larger. For 20 s that means over 18.5 s,
				// and for 100 s over 95 s.
				bool success = (timeAfterVideo - timeBeforeVideo).TotalSeconds > video.Duration - Mathf.Max(1.5f, video.Duration * 0.05f);

				if (!string.IsNullOrEmpty(video.Directory))
				{
					AndroidUtil.AddVideoToGallery(path, "video/mp4");
					string imagePath = Utility.GetRootPath(video.Directory, video.ImageFileName);
					AndroidUtil.AddImageToGallery(imagePath);
				}

				if (success)
				{
					Success(video);
					if(BannerView != null)
					{ 
						// On success BannerView.Show receives the result callback and the saved
						// banner state.
						BannerView.Show(video, bannerEnable, result);
					}
					else
					{
						throw new MissingReferenceException("BannerView is not valid");
					}
				}
				else
				{
					if (result != null)
						result.Invoke(false);

					if (bannerEnable)
					{
						BannerAdManager.EnableBanner();
					}
				}
			}
			else if (result != null)
			{
				result.Invoke(false);
			}

			_IsShowingVideo = false;
		}

		/// <summary>
		/// Records the view and queues its Id for reporting. The list is saved at once so the count
		/// and the queue outlast a restart, and the post is due in 0.2 s.
		/// </summary>
		private void Success(CustomInterstitialData.InterstitialVideo video)
		{
			video.SuccessCount += 1;
			video.LastViewTime = new Skill.Framework.IO.DateTime(DateTime.Now);

			lock (_Data.SuccessVidoeIds)
			{
				var successVideoIds = _Data.SuccessVidoeIds;
				ArrayUtil.Add(ref successVideoIds, video.Id);
				_Data.SuccessVidoeIds = successVideoIds;
			}

			SaveData();

			_RetryPostTW.Begin(0.2f);
		}

		private void PostSuccess()
		{
			if (string.IsNullOrEmpty(MediaId))
			{
				UnityEngine.Debug.LogError("MediaId is invalid");
				return;
			}

			if (!_IsDownloading)
			{
				StartCoroutine(PostSuccessCoroutine());
			}
		}
		/// <summary>
		/// Reports only the head of the queue. The hash is the lowercase MD5 of the video Id,
		/// _MarketMediaId and Security joined together.
		/// </summary>
		private IEnumerator PostSuccessCoroutine()
		{
			_IsDownloading = true;

			string hashText = string.Empty;
			hashText += _Data.SuccessVidoeIds[0].ToString();
			hashText += _MarketMediaId;
			hashText += Security;
			string hash = Skill.Framework.Utility.GenerateMD5(hashText).ToLower();

			WWWForm form = new WWWForm();
			form.AddField("vidid", _Data.SuccessVidoeIds[0]);
			form.AddField("devid", SystemInfo.deviceUniqueIdentifier);
			form.AddField("gameid", _MarketMediaId);
			form.AddField("hash", hash);

			WWW www = new WWW(PostUrl, form);
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError(www.error);
			}
			else if (!string.IsNullOrEmpty(www.text))
			{
				// The head is removed only on a reply starting with "success". Any other reply or
				// an error keeps it for the next attempt.
				if (www.text.StartsWith("success"))
				{
					lock (_Data.SuccessVidoeIds)
					{
						var successVideoIds = _Data.SuccessVidoeIds;
						ArrayUtil.RemoveAt<int>(ref successVideoIds, 0);
						_Data.SuccessVidoeIds = successVideoIds;
					}
					SaveData();
				}
				else
				{
					Debug.Log("failed to post video is success viewed");
				}
			}
			www.Dispose();

			// While reports remain, the next post waits 300 s. With queue [7, 9], 7 is sent now
			// and 9 about five minutes after 7 succeeds.
			if (_Data.SuccessVidoeIds.Length > 0)
			{
				_RetryPostTW.Begin(300f);
			}

			_IsDownloading = false;
		}
	}
}

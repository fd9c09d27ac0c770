/*
 * Adapts CustomInterstitialManager to the InterstitialService interface. Load checks the selected
 * video's files, starts their download when needed and waits up to 5 s. Show plays the video and
 * maps its result to completed or uncompleted.
 */
using UnityEngine;
using System;

using Skill.Framework;

namespace Skill.ServerControl
{
	public class CustomInterstitialService : InterstitialService
	{
		public const string ServiceName = "custom";

		public CustomInterstitialService(int priority)
			: base(priority)
		{
		}

		/// <summary>
		/// The manager singleton must already exist, because every other member here reaches it
		/// through Instance.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			if (CustomInterstitialManager.Instance == null)
			{
				throw new Exception("Can not find any instance of CustomInterstitialManager");
			}
		}

		/// <summary>
		/// Views of this service never count toward a daily limit.
		/// </summary>
		public override bool DailyLimited
		{get{ return false;}
		}
		public override string Name
		{
			get { return ServiceName; }
		}

		public override bool IsVideoAvailable
		{
			get
			{
				return CustomInterstitialManager.Instance.IsVideoReadyToShow;
			}
		}

		public override void Load(bool isCached)
		{
			// Files already on disk report success at once. Otherwise a selectable video's missing
			// files are queued and polled for 5 s.
			if (IsVideoAvailable)
			{
				OnLoadSuccess();
			}
			else if(CustomInterstitialManager.Instance.IsAnyVideoAvailable)
			{
				bool willLoad = CustomInterstitialManager.Instance.LoadVideo();

				if (willLoad)
				{
					CustomInterstitialManager.Instance.WaitForLoadVideo(5f, delegate(bool loadsuccess)
					{
						if (loadsuccess)
						{
							OnLoadSuccess();
						}
						else
						{
							OnLoadFailed(InterstitialError.NoAdAvailable, "downloading process is taking long time");
						}
					});
				}
				else
				{
					OnLoadFailed(InterstitialError.NoAdAvailable, "no video available to load");
				}
			}
			else
			{
				OnLoadFailed(InterstitialError.NoAdAvailable, "no video available to load");
			}
		}

		/// <summary>
		/// Shows only when both files of the selected video exist on disk.
		/// </summary>
		public override void Show()
		{
			if (CustomInterstitialManager.Instance.IsVideoReadyToShow)
			{
				CustomInterstitialManager.Instance.ShowVideo(ShowResult);
			}
			else
			{
				OnShowFailed(InterstitialError.NoAdAvailable, "there is no valid downloaded video to show");
			}
		}

		void ShowResult(bool success)
		{
			if (success)
			{
				OnShowCompleted();
			}
			else
			{
				OnShowUncompleted();
			}
		}
	}
}

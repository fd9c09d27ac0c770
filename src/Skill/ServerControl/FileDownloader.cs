using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Skill.Framework.IO;
using Skill.Framework;

#if UNITY_IPHONE
using UnityEngine.iOS;
#endif

namespace Skill.ServerControl
{
	public class FileDownloader : MonoBehaviour
	{
		public bool DownloadOnStart = true;
		public float Interval = 300;

		private bool _IsDownloading;

		private bool _StopDownload;

		private TimeWatch _RetryTW;

		private static FileDownloader _Instance;

		private DownloadListData _Data;

		private List<DownloadListData.File> _FilesToAdd;

		private DownloadListData.File _DownloadedFile;

        public static event Action<string> FileDownloaded;
        private void OnFileDownloaded(string filename)
        {
            if (FileDownloaded != null)
            {
                FileDownloaded(filename);
            }
        }

		#region Singleton  

		public static FileDownloader Instance
		{
			get { return _Instance; }
		}

		#endregion

		public void StopDownload()
		{
			_StopDownload = true;
		}
		public void StartDownload()
		{
			_StopDownload = false;
			if (!_IsDownloading)
			{
				_RetryTW.Begin(1);
			}
		}

		protected virtual void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				_IsDownloading = false;
				_Data = null;

				DontDestroyOnLoad(gameObject);

				_FilesToAdd = new List<DownloadListData.File>();

				LoadData();
				if (DownloadOnStart)
				{
					_RetryTW.Begin(3);
				}
			}
			else
			{
				Destroy(gameObject);
			}
		}

		private string DownloadListFilePath
		{
			get
			{
				return Utility.GetFilePath("DownloadList.xml");
			}
		}
		private void LoadData()
		{
			if (File.Exists(DownloadListFilePath))
			{
				try
				{
					_Data = new DownloadListData();
					SaveUtil.LoadFromXmlFile(_Data, DownloadListFilePath);
				}
				catch (System.Exception e)
				{
					_Data = null;
					Debug.LogException(e);
				}
			}
			if (_Data == null)
			{
				_Data = new DownloadListData();
			}
			Validate(_Data);
		}
		private void Validate(DownloadListData data)
		{
			if (data.Files == null)
			{
				data.Files = new DownloadListData.File[0];
			}
		}
		private void SaveData()
		{
			if (_Data != null)
			{
				string filePath = DownloadListFilePath;
				string dir = Path.GetDirectoryName(filePath);
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}

				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}

				SaveUtil.SaveToXmlFile(_Data, DownloadListFilePath);
			}
		}

		private void Update()
		{
			if (_DownloadedFile != null)
			{
                OnFileDownloaded(_DownloadedFile.FileName);
				_DownloadedFile = null;
			}

			if (_RetryTW.IsEnabledAndOver && !_StopDownload && !_IsDownloading)
			{
				_RetryTW.End();

				StartCoroutine(TryAgain());
				
			}
			else if(!_IsDownloading && _FilesToAdd.Count > 0)
			{
				DownloadListData.File[] files = _Data.Files;
				foreach (var it in _FilesToAdd)
				{
					ArrayUtil.Add<DownloadListData.File>(ref files, it);
				}
				_FilesToAdd.Clear();
				_Data.Files = files;
				SaveData();

				if (DownloadOnStart)
				{
					StartDownload();
				}
			}
		}
		private IEnumerator TryAgain()
		{
			_IsDownloading = true;

			bool isDownloadCompleted = true;

			if (_Data != null)
			{
				foreach (var it in _Data.Files)
				{
					if (string.IsNullOrEmpty(it.FileName) == false)
					{
						string filePath = it.SavePath;
						if (string.IsNullOrEmpty(filePath))
						{
							filePath = Utility.GetFilePath(it.FileName);
						}

						if (!File.Exists(filePath) && !string.IsNullOrEmpty(it.Url))
						{
							WWW www = new WWW(it.Url);
							yield return www;

							if (!string.IsNullOrEmpty(www.error))
							{
								print(www.error);
								isDownloadCompleted = false;
							}
							else
							{
								byte[] fileBytes = www.bytes;
								if (fileBytes != null && fileBytes.Length > 0)
								{
									try
									{
										Utility.CreateDirectory(filePath);
										File.WriteAllBytes(filePath, fileBytes);
										_DownloadedFile = it;
									}
									catch (Exception e)
									{
										Debug.Log(e.Message);
										isDownloadCompleted = false;
									}
								}
								else
								{
									isDownloadCompleted = false;
								}
							}
							www.Dispose();
						}
					}
					yield return new WaitForEndOfFrame();

				}
			}
			if (_Data != null)
			{
				if (isDownloadCompleted && Debug.isDebugBuild)
				{
					print("Download files Completed");
				}
			}

			_RetryTW.Begin(Interval, true);


			if (_Data != null && _Data.Files != null && _Data.Files.Length > 0)
			{
				List<DownloadListData.File> missingFiles = new List<DownloadListData.File>();

				foreach (var it in _Data.Files)
				{
					if (!File.Exists(it.SavePath))
					{
						missingFiles.Add(it);
					}
				}

				if (missingFiles.Count != _Data.Files.Length)
				{
					_Data.Files = missingFiles.ToArray();
					SaveData();
				}
			}

			_IsDownloading = false;

			yield return null;
		}

		#region static methods

		public static void AddFile(string fileName, string url, string savePath)
		{
			if (_Instance != null)
			{
				_Instance._FilesToAdd.Add(new DownloadListData.File()
				{
					FileName = fileName,
					Url = url,
					SavePath = savePath,
				});
			}
			else
			{
				Debug.LogError("Can not find any instance of FileListDownloader");
			}
		}

		#endregion

	}
}

/*
 * Writes every Unity log message to a rotating text file and, for the selected log types, queues
 * it, saves the queue to an XML file and posts the entries one at a time to PostUrl. Awake
 * registers the log handler and reloads any queue left from an earlier run. The handler appends to
 * the queue, saves it and starts the timer. Update starts PostCoroutine once the timer is over.
 * The coroutine removes the head entry when the server accepts it and schedules the next attempt,
 * waiting longer after failures. The static Log and GetFileName rely on _Instance having been set
 * by Awake.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Skill.Framework.IO;

namespace Skill.Framework
{
	public class Logger : MonoBehaviour
	{
		public bool LogApplicationMessage = true;

		/// <summary>
		/// Number of rotating log files; Awake raises values below 1 to 1, and GetFileName wraps
		/// the file index back to 1 past this count.
		/// </summary>
		public int MaxFileCount = 1;

		/// <summary>
		/// Upper bound on entries written to the post file; the in-memory queue itself is not
		/// trimmed by it.
		/// </summary>
		public int MaxLogMemory = 100;
		
		public string AppId;

		public string PostUrl;

		public bool PostAsserts;

		public bool PostErrors = true;

		public bool PostExceptions = true;

		public bool PostWarnings;

		public bool PostLogs;

		[HideInInspector]
		public string AppVersion;

		/// <summary>
		/// Set by the first Awake; the static Log and GetFileName read it, so they need a live
		/// instance.
		/// </summary>
		private static Logger _Instance;

		private List<LoggerPostData> _Posts;

		private TimeWatch _PostTW;

		private bool _IsPosting;

		private bool _IgnoreMyLog; // 로그양 조절용

		private int _FailCount; // 리퀘스트 실패

		private const int MAXFAILE = 20; // 리퀘스트 실패 최대카운트

		private const string LASTFILEINDEXKEY = "LOGGERINDEX";

		/// <summary>
		/// Chosen once per process by GetFileName and then reused by every Log call.
		/// </summary>
		private static string _FileName; // 파일이름

		private bool IsPostEnable
		{
			get
			{
				return !string.IsNullOrEmpty(PostUrl) && (PostErrors || PostExceptions || PostAsserts || PostWarnings || PostLogs);
			}
		}

		private string PostFilename
		{
			get
			{
				return string.Format("{0}/PostExp.txt", Application.persistentDataPath);
			}
		}

		private void LoadPosts()
		{
			if (_Posts == null)
			{
				_Posts = new List<LoggerPostData>();
			}
			// Clearing first means the queue holds only what the file contains; a file that fails
			// to load leaves it empty.
			_Posts.Clear();

			string filename = PostFilename;

			if (File.Exists(filename))
			{
				LoggerPostDataCollection posts = new LoggerPostDataCollection();

				try
				{
					SaveUtil.LoadFromXmlFile(posts, filename);
				}
				catch (Exception e)
				{
					posts = new LoggerPostDataCollection();
					Debug.LogException(e);
				}

				if (posts.Posts != null && posts.Posts.Length > 0)
				{
					_Posts.AddRange(posts.Posts);
				}
			}
		}

		private void SavePosts()
		{
			if (_Posts == null)
			{
				_Posts = new List<LoggerPostData>();
			}

			string filename = PostFilename;
			if (File.Exists(filename))
			{
				File.Delete(filename);
			}

			LoggerPostDataCollection posts = new LoggerPostDataCollection();

			// For example, 150 queued entries with MaxLogMemory 100 save entries 50 to 149, the
			// newest ones.
			if (_Posts.Count > MaxLogMemory)
			{
				posts.Posts = _Posts.GetRange(_Posts.Count - MaxLogMemory, MaxLogMemory).ToArray();
			}
			else
			{
				posts.Posts = _Posts.ToArray();
			}

			try
			{
				SaveUtil.SaveToXmlFile(posts, filename);
			}
			catch (Exception e)
			{
				// A failed save is reported without being queued, which would save again.
				_IgnoreMyLog = true;
				Debug.LogException(e);
				_IgnoreMyLog = false;
			}
		}

		private void Awake()
		{
			// Only the first Logger is kept; any later copy destroys itself.
			if (_Instance != null)
			{
				Destroy(gameObject);
				return;
			}

			_Instance = this;

			DontDestroyOnLoad(gameObject);

			if (LogApplicationMessage)
			{
				Application.logMessageReceived += Application_logMessageReceived;
			}

			MaxFileCount = Mathf.Max(1, MaxFileCount);

			if (IsPostEnable)
			{
				LoadPosts();

				// Entries left from an earlier run are posted once the timer is over; with none,
				// the component disables itself so Update stops running.
				if (_Posts.Count > 0)
				{
					_PostTW.Begin(2);
					enabled = true;
				}
				else
				{
					_PostTW.End();
					enabled = false;
				}
			}

			if(string.IsNullOrEmpty(AppId))
			{
				Debug.LogError("invalid GameId. plaese set GameId for Logger");
			}
		}

		private void Application_logMessageReceived(string condition, string stackTrace, LogType type)
		{
			Log(new string[]{ type.ToString(), "     condition : " + condition, "       stackTrace : " + stackTrace});

			if(IsPostEnable && (_IgnoreMyLog == false)) // 레스트문제 무하한루프 방지
			{
				if ((type == LogType.Error && PostErrors) ||
					(type == LogType.Exception && PostExceptions) ||
					(type == LogType.Assert && PostAsserts) ||
					(type == LogType.Warning && PostWarnings) ||
					(type == LogType.Log && PostLogs))
				{
					LoggerPostData post = new LoggerPostData();
					post.Condition = condition;
					post.StackTrace = stackTrace;
					post.LogType = type;
					post.Version = AppVersion;

					if (_Posts == null) _Posts = new List<LoggerPostData>();
					lock (_Posts)
					{
						_Posts.Add(post);
					}

					// The queue is saved after each new entry so it outlasts the app stopping
					// before the entry is posted.
					SavePosts();
					
					// A timer is started only when none is running and no post is in flight; after
					// MAXFAILE consecutive failures the wait grows from 1 to 60.
					if (!_PostTW.IsEnabled && !_IsPosting)
					{
						if (_FailCount < MAXFAILE)
						{
							_PostTW.Begin(1);
						}
						else
						{
							_PostTW.Begin(60);
						}
						enabled = true;
					}					
				}
			}
		}

		private void Update()
		{
			// Only the head entry is posted, and _IsPosting keeps a single request in flight at a
			// time.
			if (!_IsPosting && _PostTW.IsEnabledAndOver)
			{
				_PostTW.End();
				if(_Posts.Count > 0) StartCoroutine(PostCoroutine(_Posts[0]));
			}
		}

		private IEnumerator PostCoroutine(LoggerPostData post)
		{
			_IsPosting = true;

			WWWForm form = new WWWForm();
			form.AddField("gameid", AppId);
			form.AddField("type", post.LogType.ToString());
			form.AddField("version", post.Version);
			form.AddField("condition", post.Condition);
			form.AddField("stacktrace", post.StackTrace);
			form.AddField("device", SystemInfo.deviceModel);

			// Compared with _FailCount after the request to tell whether this attempt failed.
			int preFailCount = _FailCount;
			using (WWW www = new WWW(PostUrl, form))
			{
				yield return www;

				if (string.IsNullOrEmpty(www.error)) // 리퀘스트 성공
				{
					// An entry leaves the queue only when the body is exactly success; any other
					// body counts as a failure and the same entry is retried.
					if (www.text == "success") // 패킷 성공
					{
						lock (_Posts)
						{
							_Posts.RemoveAt(0);
						}

						SavePosts();

						_FailCount = 0;
					}
					else // 패킷 실패
					{
						// The flag wraps the call so the handler, run during Debug.Log, writes the
						// response to file without queueing it and looping.
						_IgnoreMyLog = true;
						Debug.Log(www.text);
						_IgnoreMyLog = false;

						_FailCount++;
					}
				}
				else // 리퀘스트 실패
				{
					_IgnoreMyLog = true;
					Debug.Log(www.error);
					_IgnoreMyLog = false;

					_FailCount++;
				}
			}

			if (_Posts.Count > 0)
			{
				if (_FailCount < MAXFAILE)
				{
					// Next wait is 30 after a failure, 1 after a success, and 60 once 20 failures
					// have built up without a success; for example, the 20th failure sets
					// _FailCount to 20 and picks 60.
					if (preFailCount < _FailCount)
					{
						_PostTW.Begin(30);
					}
					else
					{
						_PostTW.Begin(1);
					}
				}
				else
				{
					_PostTW.Begin(60);
				}
				enabled = true;
				
			}
			else
			{
				_PostTW.End();
				enabled = false;
			}

			_IsPosting = false;
		}

		private void OnDestroy()
		{
			// Only the registered instance clears the static, so a duplicate destroyed in Awake
			// leaves it in place.
			if (_Instance == this)
			{
				_Instance = null;
			}

			if (LogApplicationMessage)
			{
				Application.logMessageReceived -= Application_logMessageReceived;
			}
		}
		
		private static int LastFileIndex
		{
			get
			{
				// Kept in PlayerPrefs so file rotation continues across runs.
				return PlayerPrefs.GetInt(LASTFILEINDEXKEY, 0);
			}
			set
			{
				PlayerPrefs.SetInt(LASTFILEINDEXKEY, value);
			}
		}

		private static string GetFileName()
		{
			if (string.IsNullOrEmpty(_FileName))
			{
				++LastFileIndex;
				// With MaxFileCount 3 and a stored index of 3, the index becomes 4, wraps to 1,
				// and Log1.txt is deleted and started fresh.
				if (LastFileIndex > _Instance.MaxFileCount)
				{
					LastFileIndex = 1;
				}

				_FileName = string.Format("{0}/Log{1}.txt", Application.persistentDataPath, LastFileIndex);

				if (File.Exists(_FileName))
				{
					File.Delete(_FileName);
				}
			}

			return _FileName;
		}

		public static void Log(params string[] logs)
		{
			try
			{
				string file = GetFileName();
				
				using (StreamWriter sw = File.AppendText(file))
				{
					foreach (string log in logs)
					{
						// Null entries are skipped; the file is opened and closed again on each
						// call.
						if (log != null) sw.WriteLine(log);
					}
				}
			}
			catch (Exception e)
			{
				// The flag keeps the reported exception out of the post queue.
				_Instance._IgnoreMyLog = true;
				Debug.LogException(e);
				_Instance._IgnoreMyLog = false;
			}
		}
	}
}

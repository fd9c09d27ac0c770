/*
 * Caches a few settings kept in Unity's PlayerPrefs, loading each one lazily on its first get or
 * set and then serving it from a static field. Every property uses the same pattern. A loaded flag
 * guards a single read of the key, with a fallback value when the key is absent, and the setter
 * writes through to PlayerPrefs only when the value really differs, raising a shared dirty flag.
 * Save flushes PlayerPrefs to disk only if some setter changed something since the last flush, so
 * callers can set values freely and save later.
 */
using UnityEngine;

public static class PrefsData {
	/// <summary>
	/// Shared by all setters; it is raised on any real change and cleared only by Save.
	/// </summary>
	private static bool _IsDirty = false;
	public static bool IsDirty {
		get {
			return _IsDirty;
		}
	}
	
	#region LastControllerGuid
	/// <summary>
	/// Storage key; renaming it leaves any value saved under the old key unread.
	/// </summary>
	private const string _LASTCONTROLLERGUID_KEY = "LASTCGUID";
	private static bool _LastControllerGuid_Loaded = false;
	private static int _LastControllerGuid;
	public static int LastControllerGuid {
		get {
			if(!_LastControllerGuid_Loaded) {
				_LastControllerGuid_Loaded = true;
				if(PlayerPrefs.HasKey(_LASTCONTROLLERGUID_KEY)) {
					_LastControllerGuid = PlayerPrefs.GetInt(_LASTCONTROLLERGUID_KEY);
				} else {
					_LastControllerGuid = -1;
				}
			}
			return _LastControllerGuid;
		}
		set {
			// The setter loads first so the comparison below sees the stored value rather than the
			// field's default of 0. Without it, setting 0 on a fresh run would be skipped while
			// the key still held some other number.
			if(!_LastControllerGuid_Loaded) {
				_LastControllerGuid_Loaded = true;
				if(PlayerPrefs.HasKey(_LASTCONTROLLERGUID_KEY)) {
					_LastControllerGuid = PlayerPrefs.GetInt(_LASTCONTROLLERGUID_KEY);
				} else {
					_LastControllerGuid = -1;
				}
			}
			// An unchanged value skips the write and leaves the dirty flag alone. With no key
			// stored, setting -1 matches the fallback, so nothing is written and the key stays
			// absent.
			if(_LastControllerGuid != value) {
				_LastControllerGuid = value;
				PlayerPrefs.SetInt(_LASTCONTROLLERGUID_KEY, value);
				_IsDirty = true;
			}
		}
	}
	#endregion
	
	#region OnlineSaveGame
	private const string _ONLINESAVEGAME_KEY = "ONLINESAVEGAME";
	private static bool _OnlineSaveGame_Loaded = false;
	private static bool _OnlineSaveGame;
	public static bool OnlineSaveGame {
		get {
			if(!_OnlineSaveGame_Loaded) {
				_OnlineSaveGame_Loaded = true;
				if(PlayerPrefs.HasKey(_ONLINESAVEGAME_KEY)) {
					// Stored as an int. Any value above zero reads as true, so 0 or a negative
					// number reads as false.
					_OnlineSaveGame = (PlayerPrefs.GetInt(_ONLINESAVEGAME_KEY) > 0);
				} else {
					_OnlineSaveGame = false;
				}
			}
			return _OnlineSaveGame;
		}
		set {
			if(!_OnlineSaveGame_Loaded) {
				_OnlineSaveGame_Loaded = true;
				if(PlayerPrefs.HasKey(_ONLINESAVEGAME_KEY)) {
					_OnlineSaveGame = (PlayerPrefs.GetInt(_ONLINESAVEGAME_KEY) > 0);
				} else {
					_OnlineSaveGame = false;
				}
			}
			if(_OnlineSaveGame != value) {
				_OnlineSaveGame = value;
				// true is written as 1 and false as 0, matching the > 0 test on load.
				PlayerPrefs.SetInt(_ONLINESAVEGAME_KEY, value ? 1 : 0);
				_IsDirty = true;
			}
		}
	}
	#endregion
	
	#region VerifyDevId
	private const string _VERIFYDEVID_KEY = "VERIFYDEVID";
	private static bool _VerifyDevId_Loaded = false;
	private static bool _VerifyDevId;
	public static bool VerifyDevId {
		get {
			if(!_VerifyDevId_Loaded) {
				_VerifyDevId_Loaded = true;
				if(PlayerPrefs.HasKey(_VERIFYDEVID_KEY)) {
					_VerifyDevId = (PlayerPrefs.GetInt(_VERIFYDEVID_KEY) > 0);
				} else {
					_VerifyDevId = false;
				}
			}
			return _VerifyDevId;
		}
		set {
			if(!_VerifyDevId_Loaded) {
				_VerifyDevId_Loaded = true;
				if(PlayerPrefs.HasKey(_VERIFYDEVID_KEY)) {
					_VerifyDevId = (PlayerPrefs.GetInt(_VERIFYDEVID_KEY) > 0);
				} else {
					_VerifyDevId = false;
				}
			}
			if(_VerifyDevId != value) {
				_VerifyDevId = value;
				PlayerPrefs.SetInt(_VERIFYDEVID_KEY, value ? 1 : 0);
				_IsDirty = true;
			}
		}
	}
	#endregion
	
	#region VerifyUserId
	private const string _VERIFYUSERID_KEY = "VERIFYUSERID";
	private static bool _VerifyUserId_Loaded = false;
	private static string _VerifyUserId;
	public static string VerifyUserId {
		get {
			if(!_VerifyUserId_Loaded) {
				_VerifyUserId_Loaded = true;
				if(PlayerPrefs.HasKey(_VERIFYUSERID_KEY)) {
					_VerifyUserId = PlayerPrefs.GetString(_VERIFYUSERID_KEY);
				} else {
					// When no key is stored, the fallback is the text "-1", not an empty string.
					_VerifyUserId = "-1";
				}
			}
			return _VerifyUserId;
		}
		set {
			if(!_VerifyUserId_Loaded) {
				_VerifyUserId_Loaded = true;
				if(PlayerPrefs.HasKey(_VERIFYUSERID_KEY)) {
					_VerifyUserId = PlayerPrefs.GetString(_VERIFYUSERID_KEY);
				} else {
					_VerifyUserId = "-1";
				}
			}
			// Null is stored as an empty string. On a fresh install this differs from the "-1"
			// fallback, so assigning null writes an empty string and marks the data dirty.
			if(value == null) {
				value = string.Empty;
			}
			if(_VerifyUserId != value) {
				_VerifyUserId = value;
				PlayerPrefs.SetString(_VERIFYUSERID_KEY, value);
				_IsDirty = true;
			}
		}
	}
	#endregion
	
	#region AskPlayerForDuplicateSave
	private const string _ASKPLAYERFORDUPLICATESAVE_KEY = "ASKPFORDUPS";
	private static bool _AskPlayerForDuplicateSave_Loaded = false;
	private static bool _AskPlayerForDuplicateSave;
	public static bool AskPlayerForDuplicateSave {
		get {
			if(!_AskPlayerForDuplicateSave_Loaded) {
				_AskPlayerForDuplicateSave_Loaded = true;
				if(PlayerPrefs.HasKey(_ASKPLAYERFORDUPLICATESAVE_KEY)) {
					_AskPlayerForDuplicateSave = (PlayerPrefs.GetInt(_ASKPLAYERFORDUPLICATESAVE_KEY) > 0);
				} else {
					_AskPlayerForDuplicateSave = false;
				}
			}
			return _AskPlayerForDuplicateSave;
		}
		set {
			if(!_AskPlayerForDuplicateSave_Loaded) {
				_AskPlayerForDuplicateSave_Loaded = true;
				if(PlayerPrefs.HasKey(_ASKPLAYERFORDUPLICATESAVE_KEY)) {
					_AskPlayerForDuplicateSave = (PlayerPrefs.GetInt(_ASKPLAYERFORDUPLICATESAVE_KEY) > 0);
				} else {
					_AskPlayerForDuplicateSave = false;
				}
			}
			if(_AskPlayerForDuplicateSave != value) {
				_AskPlayerForDuplicateSave = value;
				PlayerPrefs.SetInt(_ASKPLAYERFORDUPLICATESAVE_KEY, value ? 1 : 0);
				_IsDirty = true;
			}
		}
	}
	#endregion
	
	#region LastWatchMovieTime
	private const string _LASTWATCHMOVIETIME_KEY = "LASTWTIME";
	private static bool _LastWatchMovieTime_Loaded = false;
	private static string _LastWatchMovieTime;
	public static string LastWatchMovieTime {
		get {
			if(!_LastWatchMovieTime_Loaded) {
				_LastWatchMovieTime_Loaded = true;
				if(PlayerPrefs.HasKey(_LASTWATCHMOVIETIME_KEY)) {
					_LastWatchMovieTime = PlayerPrefs.GetString(_LASTWATCHMOVIETIME_KEY);
				} else {
					// A missing key reads as an empty string, so callers cannot tell a never-set
					// value from an empty one.
					_LastWatchMovieTime = string.Empty;
				}
			}
			return _LastWatchMovieTime;
		}
		set {
			if(!_LastWatchMovieTime_Loaded) {
				_LastWatchMovieTime_Loaded = true;
				if(PlayerPrefs.HasKey(_LASTWATCHMOVIETIME_KEY)) {
					_LastWatchMovieTime = PlayerPrefs.GetString(_LASTWATCHMOVIETIME_KEY);
				} else {
					_LastWatchMovieTime = string.Empty;
				}
			}
			// Null again becomes empty. Here that equals the fallback, so assigning null when no
			// key exists writes nothing.
			if(value == null) {
				value = string.Empty;
			}
			if(_LastWatchMovieTime != value) {
				_LastWatchMovieTime = value;
				PlayerPrefs.SetString(_LASTWATCHMOVIETIME_KEY, value);
				_IsDirty = true;
			}
		}
	}
	#endregion
	
	
	/// <summary>
	/// Flushes only when one of these setters recorded a change, and the flag is cleared first. A
	/// change made to PlayerPrefs elsewhere is not written by this call unless one of these
	/// properties also changed.
	/// </summary>
	public static void Save() {
		if(_IsDirty) {
			_IsDirty = false;
			PlayerPrefs.Save();
		}
	}
}

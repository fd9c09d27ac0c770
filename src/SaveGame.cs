/*
 * Stores the player's saved progress and the per-level counters that gameplay code reads and
 * changes. The framework base class handles the save cycle, and this subclass supplies the profile
 * and save-data factories, the default values, the repair of loaded data and the encryption key.
 * The static helpers all work through the active profile of MyInstance, so they need the
 * framework's save instance to exist first. Level names use the form world3-2 and are built by
 * GetLevelName and parsed by GetLevelInfo. Static fields hold the current level's coins, score and
 * kill counts, which checkpoints copy and restore. A cloud upload sends the encrypted profile XML
 * once for each EnableCloudSave call.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.ServerControl;
using Skill.Framework.UI;
using Assets.SimpleAndroidNotifications;
using UnityEngine.SceneManagement;

public class SaveGame : Skill.Framework.IO.SaveGame
{
    public const int StartLifeCount = 5;
    public const int StartMushroomCount = 3;
    private static SaveGame _MyInstance;
    public const string LevelNameFormat = "world{0}-{1}";

    #region Static

    /// <summary>
    /// Free lives granted by AddFreeLifes shrink as the player gets further in the selected world
    /// version: worlds 1–2 give 3, worlds 3–5 give 2, and world 6 onward gives 1. For example, a
    /// saved level of world4-1 yields 2.
    /// </summary>
    public static int FreeLifeCount
    {
        get
        {
            int world, part;
            GetLevelInfo(MyInstance.Profile.World == WorldVersion.SuperMario1 ? MyInstance.Profile.CurrentLevel1 : MyInstance.Profile.CurrentLevel2, out world, out part);
            if (world < 3) return 3;
            else if (world < 6) return 2;
            else return 1;
        }

    }
    /// <summary>
    /// Lazily caches the framework's shared instance cast to this type. It stays null until that
    /// instance exists, so every static helper here needs the save system loaded first.
    /// </summary>
    public static SaveGame MyInstance
    {
        get
        {
            if (_MyInstance == null && Skill.Framework.IO.SaveGame.Instance != null)
            {
                _MyInstance = (SaveGame)Skill.Framework.IO.SaveGame.Instance;
            }
            return _MyInstance;
        }
    }
    public Profile Profile { get { return (Profile)ActiveProfile; } }
    public bool IsDatabaseLoaded { get; private set; }
    /// <summary>
    /// Runs on each loaded profile to repair out-of-range data before the game uses it.
    /// </summary>
    protected override void LoadProfileData(Skill.Framework.IO.IProfile profile)
    {
        if (profile.LastSaveDateTime.Year < System.DateTime.MinValue.Year)
        {
            profile.LastSaveDateTime = new Skill.Framework.IO.DateTime(System.DateTime.Now.ToUniversalTime(), false, false);
        }
        var p = (Profile)profile;

        // Caps the score 100000 below long's maximum, which leaves room for additions after load
        // before the value overflows.
        if (p.Score > long.MaxValue - 100000)
            p.Score = long.MaxValue - 100000;

        p.Coins = Mathf.Clamp(p.Coins, 0, int.MaxValue);
        p.Lifes = Mathf.Clamp(p.Lifes, 0, int.MaxValue);
        if (p.PlayerSize < PlayerSize.Small || p.PlayerSize > PlayerSize.Super)
            p.PlayerSize = PlayerSize.Small;
        int world, part;
        // A missing or unparsable level name, such as one outside worlds 1–12 or parts 1–4, falls
        // back to world1-1.
        if (string.IsNullOrEmpty(p.CurrentLevel1) || !GetLevelInfo(p.CurrentLevel1, out world, out part))
        {
            p.CurrentLevel1 = GetLevelName(1, 1);
        }
        if(string.IsNullOrEmpty(p.CurrentLevel2) || !GetLevelInfo(p.CurrentLevel2, out world, out part))
        {
            p.CurrentLevel2 = GetLevelName(1, 1);
        }
        if (p.Hiddens == null) p.Hiddens = new int[0];
        // An account is kept only when it has a positive Id and grants infinite lives, infinite
        // mushrooms or both. Otherwise it is dropped.
        if (p.ActiveAccount != null && (p.ActiveAccount.Id <= 0||(!p.ActiveAccount.InfiniteLife && !p.ActiveAccount.InfiniteMushroom)))
        {
            p.ActiveAccount = null;
        }
        if (p.ActiveAccount != null)
        {
            p.ActiveAccount.StartDate.Validate();
        }
    }
    protected override string SaveSecretKey
    {
        get
        {
            return GameSettings.Instance.SaveSecretKey;
        }
    }
    public override IProfile CreateProfile()
    {
        return new Profile();
    }
    protected override Skill.Framework.IO.ISaveData CreateSaveData()
    {
        return new SaveData();
    }
    /// <summary>
    /// Fills a new profile with the start counts, puts both world versions at world1-1, selects the
    /// second world version and sets an invalid checkpoint so nothing is restored.
    /// </summary>
    protected override void DefaultProfile(Skill.Framework.IO.IProfile profile)
    {
        base.DefaultProfile(profile);
        var p = (Profile)profile;
        Skill.Framework.IO.DateTime date = new Skill.Framework.IO.DateTime(System.DateTime.Now.ToUniversalTime(), false, false);

        p.LastGiftTime = date;
        p.Coins = 0;
        p.Lifes = StartLifeCount;
        p.Mushrooms = StartMushroomCount;
        p.Score = 0;
        p.CurrentLevel1 = GetLevelName(1, 1);
        p.CurrentLevel2 = GetLevelName(1, 1);
        p.World = WorldVersion.SuperMario2;
        p.CompleteCount = 0;
        p.RealCompleteCount = 0;
        p.SelectedCharacter = Characters.Mario;
        p.PlayerSize = PlayerSize.Small;
        p.Commented = false;
        p.LifeScore = 0;
        p.Hiddens = new int[0];
        p.GameReset = true;
        p.CheckPoint = new Profile.DynamicCheckPoint
        {
            IsValid=false,
        };
        p.ActiveAccount = null;
    }
    protected override void CommiteChanges(Skill.Framework.IO.IProfile profile)
    {

    }
    public static string GetLevelName(int worldId, int worldPartId)
    {
        return string.Format(LevelNameFormat, worldId, worldPartId);
    }
    public static bool IsGameFinished
    {
        get
        {
            return MyInstance.Profile.CompleteCount > 0;
        }
    }
    public static void SetWorld(WorldVersion world)
    {
        if (MyInstance.Profile.World != world)
        {
            MyInstance.Profile.World = world;
        }
    }
    /// <summary>
    /// Reads the saved level for the selected world version. An invalid name is first repaired to
    /// world1-1 in the profile, then returned.
    /// </summary>
    public static string ContinueLevel
    {
        get
        {
            int world, part;
            if (MyInstance.Profile.World == WorldVersion.SuperMario1)
            {
                if (string.IsNullOrEmpty(MyInstance.Profile.CurrentLevel1) || !GetLevelInfo(MyInstance.Profile.CurrentLevel1, out world, out part))
                {
                    MyInstance.Profile.CurrentLevel1 = GetLevelName(1, 1);
                }
                return MyInstance.Profile.CurrentLevel1;
            }
            else
            {
                if (string.IsNullOrEmpty(MyInstance.Profile.CurrentLevel2) || !GetLevelInfo(MyInstance.Profile.CurrentLevel2, out world, out part))
                {
                    MyInstance.Profile.CurrentLevel2 = GetLevelName(1, 1);
                }
                return MyInstance.Profile.CurrentLevel2;
            }
        }
        set
        {
            // Underscores and case are normalized, so World3_2 is stored as world3-2. The profile
            // is saved at once.
            string level = value.Replace('_', '-').ToLower();
            if (MyInstance.Profile.World == WorldVersion.SuperMario1)
            {
                MyInstance.Profile.CurrentLevel1 = level;
            }
            else
            {
                MyInstance.Profile.CurrentLevel2 = level;
            }
            SaveGame.Instance.Save();
        }
    }
    /// <summary>
    /// Parses names like world3-2 after the same normalization. It strips the world prefix, splits
    /// at the first dash and accepts worlds 1–12 and parts 1–4. World3_2 gives world 3, part 2 and
    /// true. world-3-2 fails because the dash sits at index 0.
    /// </summary>
    public static bool GetLevelInfo(string levelName, out int worldId, out int worldPartId)
    {
        // Both outputs start at 1, but int.TryParse overwrites them, so after a false return they
        // can hold 0 or an out-of-range value.
        worldId = 1; worldPartId = 1;
        levelName = levelName.Replace('_', '-').ToLower();
        if (levelName.StartsWith("world"))
        {
            levelName = levelName.Substring(5);
            int dashIndex = levelName.IndexOf('-');
            if (dashIndex > 0)
            {
                string worldText = levelName.Substring(0, dashIndex);
                string part = levelName.Substring(dashIndex + 1);
                if (int.TryParse(worldText, out worldId) && worldId >= 1 && worldId <= 12 && int.TryParse(part, out worldPartId) && worldPartId >= 1 && worldPartId <= 4)
                {
                    return true;
                }

            }
        }

        return false;
    }
    public static void SetCommented()
    {
        MyInstance.Profile.Commented = true;
    }
    public static bool IsCommented
    {
        get
        {
            return MyInstance.Profile.Commented;
        }
    }
    public static bool IsTutorialSeen()
    {
        return MyInstance.Profile.Tutorial;
    }
    public static void SeeTutorial()
    {
        MyInstance.Profile.Tutorial = true;
    }

    /// <summary>
    /// Advances one part and rolls part 4 into the next world. Past the last world of the selected
    /// version (8 for the first, 12 for the second) it wraps to world 1. world4-4 gives world5-1,
    /// and world8-4 in the first version gives world1-1. Unparsable input gives world1-1.
    /// </summary>
    public static string GetNextLevel(string levelName)
    {
        int world, part;
        if (GetLevelInfo(levelName, out world, out part))
        {
            part = part + 1;
            if (part > 4)
            {
                part = 1;
                world = world + 1;
            }
            int end = MyInstance.Profile.World == WorldVersion.SuperMario1 ? 8 : 12;
            if (world > end) world = 1;
            return GetLevelName(world, part);
        }
        return GetLevelName(1, 1);
    }
    public static long Score
    {
        get
        {
            return MyInstance.Profile.Score;
        }
    }
    public static int Coins
    {
        get
        {
            return MyInstance.Profile.Coins;
        }
    }
    public static int Lifes
    {
        get
        {
            return MyInstance.Profile.Lifes;
        }
    }
    public static int Mushrooms
    {
        get
        {
            return MyInstance.Profile.Mushrooms;
        }
    }
    /// <summary>
    /// Tutorial scenes always report the small size, whatever size is saved.
    /// </summary>
    public static PlayerSize Size
    {
        get
        {
            if (TutorialManager.Instance != null)
                return PlayerSize.Small;
            return MyInstance.Profile.PlayerSize;
        }
    }
    public static event Action LifesChanged;
    public static event Action CoinsChanged;
    public static event Action ScoreChanged;
    public static event Action MushroomChanged;
    /// <summary>
    /// Adds or removes lives. It does nothing in the tutorial, and losses are ignored while the
    /// account grants infinite lives. The total floors at 0. Gains also play the life sound and
    /// show a popup at the player. LifesChanged fires for gains and losses.
    /// </summary>
    public static void AddLife(int count = 1)
    {
        if (TutorialManager.Instance != null)
            return;
        if (count == 0)
            return;
        if (count < 0 && MyInstance.Profile.ActiveAccount != null && MyInstance.Profile.ActiveAccount.InfiniteLife)
            return;
        MyInstance.Profile.Lifes += count;
        if (MyInstance.Profile.Lifes < 0)
            MyInstance.Profile.Lifes = 0;
        if (count > 0 && Player.Instance != null)
        {
            PlayerSounds.PlayLife();
            ScoreHud.ShowScore(Player.Instance.transform.position, PersianText.Convert("1") + " Up", 1f);
        }
        if (LifesChanged != null)
            LifesChanged();
    }
    /// <summary>
    /// Spends one life through AddLife(-1).
    /// </summary>
    public static void GetLife()
    {
        if (TutorialManager.Instance != null)
            return;
        AddLife(-1);
    }
    /// <summary>
    /// Follows the same rules as AddLife, but for mushrooms and with the infinite-mushroom account
    /// flag. There is no sound or popup.
    /// </summary>
    public static void AddMushroom(int count = 1)
    {
        if (TutorialManager.Instance != null)
            return;
        if (count == 0)
            return;
        if (count < 0 && MyInstance.Profile.ActiveAccount != null && MyInstance.Profile.ActiveAccount.InfiniteMushroom)
            return;
        MyInstance.Profile.Mushrooms += count;
        if (MyInstance.Profile.Mushrooms < 0)
            MyInstance.Profile.Mushrooms = 0;
        if (MushroomChanged != null)
            MushroomChanged();
    }
    /// <summary>
    /// Only positive amounts count, and each one raises both the level score and the profile total.
    /// </summary>
    public static void AddScore(int score)
    {
        if (score <= 0) return;
        _LevelScore += score;
        MyInstance.Profile.Score += score;
        if (ScoreChanged != null)
            ScoreChanged();
    }
    /// <summary>
    /// Clears the per-level coins, score and kill counts. SaveDynamicCheckPoint copies these
    /// counters and LoadCheckPoint restores them.
    /// </summary>
    public static void ResetLevelCoins()
    {
        _LevelCoins = 0; _LevelScore = 0;
        for (int i = 0; i < _Enemies.Length; i++)
        {
            _Enemies[i] = 0;
        }
    }
    public static void LoadCheckPoint(Profile.DynamicCheckPoint cp)
    {
        // Kill counts are restored only when the stored array has the same length as the current
        // one. Otherwise the current counts stay.
        if (cp.KilledEnemies != null && cp.KilledEnemies.Length == _Enemies.Length)
        {
            // Cloned so that later kills don't change the checkpoint's array.
            _Enemies = (int[])cp.KilledEnemies.Clone();
        }
        _LevelCoins = cp.LevelCoins;
        _LevelScore = cp.LevelScore;
    }
    /// <summary>
    /// EnemyType.Count is ignored, so it never indexes the counter array.
    /// </summary>
    public static void AddEnemy(EnemyType type)
    {
        if (type != EnemyType.Count)
            _Enemies[(int)type]++;
    }
    public static int LevelCoins { get { return _LevelCoins; } }
    public static int LevelScore { get { return _LevelScore; } }
    public static int GetEnemyCount(EnemyType type)
    {
        return _Enemies[(int)type];
    }
    /// <summary>
    /// A positive count raises the level coins and adds count × ScoreValues.Coin through AddScore.
    /// A negative count only spends profile coins, flooring at 0. For example, AddCoin(-10) with 4
    /// coins leaves 0 and changes neither the level coins nor the score.
    /// </summary>
    public static void AddCoin(int count = 1, bool sound = true)
    {
        if (count == 0)
            return;
        if (count > 0)
        {
            _LevelCoins += count;
        }
        MyInstance.Profile.Coins += count;
        if (MyInstance.Profile.Coins < 0)
            MyInstance.Profile.Coins = 0;
        if (count > 0)
        {
            AddScore(count*ScoreValues.Coin);
        }
        if(sound)
            PlayerSounds.PlayCoin();
        if (CoinsChanged != null)
            CoinsChanged();
    }
    public static bool IsMainLevel(string levelName)
    {
        int world, part;
        if (GetLevelInfo(levelName, out world, out part))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grants FreeLifeCount lives, replaces the next free-life time and then saves.
    /// </summary>
    public void AddFreeLifes()
    {
        AddLife(FreeLifeCount);
        Skill.Framework.IO.DateTime time = new Skill.Framework.IO.DateTime();
        time.Validate();
        this.Profile.NextFreeLifeTime = time;
        Save();
    }
    /// <summary>
    /// Schedules the next free life after ((world − 1) × 10 + part + 1) minutes, based on the
    /// current level of the selected version, and posts a matching local notification. world3-2
    /// gives (2×10+2+1)×60 = 1380 seconds.
    /// </summary>
    public void StarFreeLife()
    {
        int world, part;
        if (this.Profile.World == WorldVersion.SuperMario1)
        {
            GetLevelInfo(this.Profile.CurrentLevel1, out world, out part);
        }
        else
        {
            GetLevelInfo(this.Profile.CurrentLevel2, out world, out part);
        }
        float seconds = ((world - 1) * 10 + part + 1) * 60;
        this.Profile.NextFreeLifeTime = new Skill.Framework.IO.DateTime(System.DateTime.Now.AddSeconds(seconds), false, false);
        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(seconds), Skill.Framework.Localization.GetText("FreeLifeNoteTitle"), Skill.Framework.Localization.GetText("FreeLifeNote"), new Color(1, 1, 1), NotificationIcon.Message);
        Save();
    }
    /// <summary>
    /// Invalidates the checkpoint and stamps it with the selected world version.
    /// </summary>
    static internal void ResetCheckPoint()
    {
        MyInstance.Profile.CheckPoint = new Profile.DynamicCheckPoint
        {
            IsValid = false,
            Version = MyInstance.Profile.World,
        };
    }
    /// <summary>
    /// Only a finish in the second world version raises CompleteCount, which IsCharacterUnlocked
    /// compares against. Either version restarts at world1-1.
    /// </summary>
    static internal void SetGameFinished()
    {
        if (MyInstance.Profile.World == WorldVersion.SuperMario2)
        {
            MyInstance.Profile.CompleteCount += 1;
            MyInstance.Profile.RealCompleteCount += 1;
            MyInstance.Profile.CurrentLevel2 = GetLevelName(1, 1);
        }
        else
        {
            MyInstance.Profile.CurrentLevel1 = GetLevelName(1, 1);
        }
    }
    /// <summary>
    /// A character unlocks once CompleteCount reaches its enum value. A character with value 2
    /// needs two completions.
    /// </summary>
    static internal bool IsCharacterUnlocked(Characters character)
    {
        return MyInstance.Profile.CompleteCount >= (int)character;
    }
    /// <summary>
    /// Raises CompleteCount to the character's value if it is lower and never reduces it.
    /// RealCompleteCount is left unchanged.
    /// </summary>
    static internal void UnlockCharacter(Characters character)
    {
        MyInstance.Profile.CompleteCount = Math.Max(MyInstance.Profile.CompleteCount, (int)character);
    }
    static internal void SmallSize()
    {
        MyInstance.Profile.PlayerSize = PlayerSize.Small;
        // The checkpoint is read, changed and assigned back, so the edit lands on the stored
        // checkpoint whether it is a value type or a reference type.
        var cp = MyInstance.Profile.CheckPoint;
        cp.PlayerSize = PlayerSize.Small;
        MyInstance.Profile.CheckPoint = cp;
    }
    /// <summary>
    /// Copies the live player's size into the profile, or falls back to small when no player
    /// exists.
    /// </summary>
    internal static void SaveSize()
    {
        var p = MyInstance.Profile;
        if (Player.Instance != null)
            p.PlayerSize = Player.Instance.Size;
        else p.PlayerSize = PlayerSize.Small;
    }
    /// <summary>
    /// Makes sure at least one life remains, clears the checkpoint, sets the player to small and
    /// saves.
    /// </summary>
    internal static void PrepareLevelSelectLife()
    {
        if (MyInstance.Profile.Lifes < 1)
        {
            MyInstance.Profile.Lifes = 1;
        }
        ResetCheckPoint();
        MyInstance.Profile.PlayerSize = PlayerSize.Small;
        SaveGame.Instance.Save();
    }
    /// <summary>
    /// Stores the flag in the profile and also turns off the UI ad offset and the banner right
    /// away.
    /// </summary>
    public void DisableAds()
    {
        Profile.DisableAds = true;
        Skill.Framework.UI.AdOffset.IsEnable = false;
        BannerAdManager.DisableBanner();
    }

    #endregion

    /// <summary>
    /// Per-level counters shared by the static helpers. _Enemies is indexed by EnemyType.
    /// </summary>
    private static int[] _Enemies = new int[13];
    private static int _LevelCoins;
    private static int _LevelScore;


    /// <summary>
    /// Arms a single cloud upload. SaveCloud clears it when an upload starts, so each
    /// EnableCloudSave allows one upload.
    /// </summary>
    private bool _CloudSave = false;
    private Action<bool> _NotifyCloudSave = null;

    public void EnableCloudSave(Action<bool> notifyCloudSave)
    {
        _NotifyCloudSave = notifyCloudSave;
        _CloudSave = true;
    }
    public void DisableCloudSave()
    {
        _NotifyCloudSave = null;
        _CloudSave = false;
    }

    /// <summary>
    /// Uploads only when the game is loaded, no upload is running, a user id exists and cloud save
    /// is armed. The profile is serialized to XML and encrypted with SaveSecretKey. When the upload
    /// is refused for other reasons the callback gets false, but a call during a running upload
    /// returns without notifying it.
    /// </summary>
    protected override void SaveCloud()
    {
        if (InitializeGame.GameLoaded)
        {
            if (_IsSaving) return;
            if (!string.IsNullOrEmpty(Profile.UserId) && _CloudSave)
            {
                _CloudSave = false;
                var content = SaveUtil.SaveToXmlContent(this.ActiveProfile);
                var encryptedContent = SecurePlayerPrefs.Encrypt(content, SaveSecretKey);
                StartCoroutine(SaveCloudCoroutine(Profile.UserId, encryptedContent));
            }
            else if (_NotifyCloudSave != null) _NotifyCloudSave(false);
        }
        else if (_NotifyCloudSave != null) _NotifyCloudSave(false);
    }
    private bool _IsSaving = false;
    /// <summary>
    /// Posts the user id, the encrypted content and an MD5 of the user id joined with
    /// GameSettings.Instance.MD5. Only the exact reply "success" counts. An empty reply with no
    /// error fails without showing a notification. The callback gets the result once the request
    /// finishes.
    /// </summary>
    IEnumerator SaveCloudCoroutine(string userId, string content)
    {
        _IsSaving = true;
        bool success = false;
        WWWForm form = new WWWForm();
        form.AddField("userid", userId);
        form.AddField("content", content);
        string hashSource = string.Format("{0}{1}", userId, GameSettings.Instance.MD5);
        var hash = Utility.GenerateMD5(hashSource).ToLower();
        form.AddField("hash", hash);
        using (WWW www = new WWW(GameSettings.Instance.SaveUrl, form))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                if (CloudSaveNotification.Instance != null)
                    CloudSaveNotification.Instance.ShowFailed();
            }
            else if (!string.IsNullOrEmpty(www.text))
            {
                if (www.text == "success")
                {
                    if (CloudSaveNotification.Instance != null)
                        CloudSaveNotification.Instance.ShowSucceed();
                    success = true;
                }
                else
                {
                    Debug.Log(www.text);
                    if (CloudSaveNotification.Instance != null)
                        CloudSaveNotification.Instance.ShowFailed();
                }
            }
        }
        _IsSaving = false;
        if (_NotifyCloudSave != null) _NotifyCloudSave(success);
    }
    /// <summary>
    /// Records a hidden id once and saves immediately. A repeated id is skipped without saving.
    /// </summary>
    public static void SeeHidden(int id)
    {
        var hiddens = MyInstance.Profile.Hiddens;
        if (!ArrayUtil.Contains(hiddens, id))
        {
            ArrayUtil.Add(ref hiddens, id);
            MyInstance.Profile.Hiddens = hiddens;
            MyInstance.Save();
        }
    }
    public static bool IsHiddenSeen(int id)
    {
        var hiddens = MyInstance.Profile.Hiddens;
        return ArrayUtil.Contains(hiddens, id);
    }
    /// <summary>
    /// Snapshots the running level, so Player, GameTimer and the Activation save list must exist.
    /// It stores half the remaining time, each object that isn't destroyed with its id, active
    /// state and 2D position, copies of the level counters, the world version and the scene's build
    /// index, then saves.
    /// </summary>
    public void SaveDynamicCheckPoint()
    {
        var cp = new Profile.DynamicCheckPoint();
        cp.InWater = Player.Instance.Swim;
        cp.IsValid = true;
        cp.PlayerPosition = Player.Instance.transform.position;
        cp.PlayerSize = Player.Instance.Size;
        cp.Time = GameTimer.Instance.TimeLeft / 2;
        var saveObjects = Activation.SaveObjects;
        var states = new List<Profile.SaveObjectState>();
        for (int i = 0; i < saveObjects.Length; i++)
        {
            if (!saveObjects[i].IsDestroyed)
            {
                Profile.SaveObjectState objectState = new Profile.SaveObjectState();
                objectState.Id = saveObjects[i].Id;
                // An object counts as active only if its GameObject is active and it isn't marked
                // deactive.
                objectState.Active = saveObjects[i].gameObject.activeSelf && !saveObjects[i].IsDeactive;
                var position = saveObjects[i].transform.position;
                objectState.Position = new Vector2(position.x, saveObjects[i].transform.position.y);
                states.Add(objectState);
            }
        }
        cp.ObjectStates = states.ToArray();
        cp.KilledEnemies = (int[])_Enemies.Clone();
        cp.LevelScore = _LevelScore;
        cp.LevelCoins = _LevelCoins;
        cp.Version = Profile.World;
        cp.LevelIndex = SceneManager.GetActiveScene().buildIndex;
        Profile.CheckPoint = cp;
        this.Save();
    }

}

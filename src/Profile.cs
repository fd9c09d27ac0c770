/*
 * Holds one player's saved progress and writes and reads it in two forms: XML, where each value is
 * a child element matched by name, and binary, where values follow one another with no names.
 * Account, DynamicCheckPoint and SaveObjectState each have the same four Save/Load methods and are
 * nested inside the profile stream through the generic Create/Write and the ReadSavable calls with
 * their Create... factories. Setters raise _IsDirty. Only SetAsClean lowers it, and both Load
 * methods call it last, so a profile just loaded reads as unchanged. Reading ActiveAccount can
 * itself change state, because it drops an account whose days have run out.
 */
using System;
using UnityEngine;
using Skill.Framework.IO;

/// <summary>
/// One player's saved progress: counters, levels, characters, gifts, free lives, the checkpoint of
/// the level in play and the active account. Saved in XML (named elements) and binary (fixed
/// order) form; every setter that changes a value marks the profile dirty.
/// </summary>
[Serializable]
public class Profile : IProfile, ISavable
{
    #region Nested types

    /// <summary>
    /// A bought account: infinite lives and/or mushrooms for Days days from StartDate.
    /// </summary>
    [Serializable]
    public class Account : IStreamable
    {
        /// <summary>
        /// Id and Days are read back with ReadInt in both load paths. Days is compared against
        /// elapsed days in Profile.ActiveAccount, so an account with Days 0 ends at the first read
        /// of that property unless StartDate lies in the future.
        /// </summary>
        public int Id;
        public int Days;
        public bool InfiniteLife;
        public bool InfiniteMushroom;
        public Skill.Framework.IO.DateTime StartDate;

        /// <summary>
        /// Factory passed to ReadSavable as the creation delegate whenever an Account is read, from
        /// XML or binary. It returns a blank account whose fields Load then fills.
        /// </summary>
        public static Account CreateAccount()
        {
            return new Account();
        }

        /// <summary>
        /// Each field becomes a named child element. The names must match the case labels in
        /// Load(XmlElement, XmlLoadStream), because a renamed element falls through that switch on
        /// load and its field keeps its starting value.
        /// </summary>
        public void Save(XmlElement e, XmlSaveStream stream)
        {
            XmlElement idElement = stream.Create("Id", Id);
            e.AppendChild(idElement);
            XmlElement daysElement = stream.Create("Days", Days);
            e.AppendChild(daysElement);
            XmlElement infiniteLifeElement = stream.Create("InfiniteLife", InfiniteLife);
            e.AppendChild(infiniteLifeElement);
            XmlElement infiniteMushroomElement = stream.Create("InfiniteMushroom", InfiniteMushroom);
            e.AppendChild(infiniteMushroomElement);
            // StartDate goes through the generic Create, so it is stored as a nested savable
            // element and read back with ReadSavable and DateTime.CreateDateTime.
            XmlElement startDateElement = stream.Create<Skill.Framework.IO.DateTime>("StartDate", StartDate);
            e.AppendChild(startDateElement);
        }

        /// <summary>
        /// Field order must match Load(BinaryLoadStream).
        /// </summary>
        public void Save(BinarySaveStream stream)
        {
            // Five values in a row: int, int, bool, bool, DateTime. The binary stream carries no
            // names or markers, so a field added here without the same step in Load shifts every
            // later read, including the profile fields that follow.
            stream.Write(Id);
            stream.Write(Days);
            stream.Write(InfiniteLife);
            stream.Write(InfiniteMushroom);
            stream.Write<Skill.Framework.IO.DateTime>(StartDate);
        }

        public void Load(XmlElement e, XmlLoadStream stream)
        {
            // Children are visited in document order. Unknown names match no case and are skipped.
            // If a name appears twice, the later element wins. A field with no element keeps the
            // value the object had when CreateAccount made it.
            for (XmlElement element = e.FirstChild; element != null; element = e.GetNextSibling(element))
            {
                switch (element.Name)
                {
                    case "Id":
                        Id = stream.ReadInt(element);
                        break;
                    case "Days":
                        Days = stream.ReadInt(element);
                        break;
                    case "InfiniteLife":
                        InfiniteLife = stream.ReadBoolean(element);
                        break;
                    case "InfiniteMushroom":
                        InfiniteMushroom = stream.ReadBoolean(element);
                        break;
                    case "StartDate":
                        StartDate = stream.ReadSavable<Skill.Framework.IO.DateTime>(element, Skill.Framework.IO.DateTime.CreateDateTime);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads back in exactly the order and with the types that Save(BinarySaveStream) wrote.
        /// </summary>
        public void Load(BinaryLoadStream stream)
        {
            Id = stream.ReadInt();
            Days = stream.ReadInt();
            InfiniteLife = stream.ReadBoolean();
            InfiniteMushroom = stream.ReadBoolean();
            StartDate = stream.ReadSavable<Skill.Framework.IO.DateTime>(Skill.Framework.IO.DateTime.CreateDateTime);
        }
    }

    /// <summary>
    /// State of a level saved at a checkpoint, to continue from there after dying.
    /// </summary>
    [Serializable]
    public struct DynamicCheckPoint : IStreamable
    {
        /// <summary>
        /// As a struct field it starts false in a value from CreateDynamicCheckPoint or from
        /// default, and the save and load methods carry it as it stands.
        /// </summary>
        public bool IsValid;
        /// <summary>
        /// Version, and PlayerSize below, are enums written as int and cast back on load. The cast
        /// accepts any stored number, so it does not keep the value within the enum's members.
        /// </summary>
        public WorldVersion Version;
        public bool InWater;
        public Vector3 PlayerPosition;
        public PlayerSize PlayerSize;
        /// <summary>
        /// Time left on the level timer.
        /// </summary>
        public float Time;
        /// <summary>
        /// Written with the generic Create/Write as an array of nested savables and read back with
        /// ReadSavableArray, which calls CreateSaveObjectState for each entry.
        /// </summary>
        public SaveObjectState[] ObjectStates;
        /// <summary>
        /// Enemies killed, per EnemyType.
        /// </summary>
        public int[] KilledEnemies;
        /// <summary>
        /// LevelScore and LevelCoins, like LevelIndex, are plain ints carried in both forms, and no
        /// range is checked when they are read.
        /// </summary>
        public int LevelScore;
        public int LevelCoins;
        /// <summary>
        /// Build index of the level scene.
        /// </summary>
        public int LevelIndex;

        /// <summary>
        /// Factory handed to ReadSavable for the profile's CheckPoint. It returns the default
        /// struct: false flags, zero numbers, a zero vector and null arrays.
        /// </summary>
        public static DynamicCheckPoint CreateDynamicCheckPoint()
        {
            return new DynamicCheckPoint();
        }

        /// <summary>
        /// Eleven child elements are written. Enums go out as their int value, so the XML holds
        /// numbers, not member names, and reordering an enum's members changes what old saves mean.
        /// </summary>
        public void Save(XmlElement e, XmlSaveStream stream)
        {
            XmlElement isValidElement = stream.Create("IsValid", IsValid);
            e.AppendChild(isValidElement);
            XmlElement versionElement = stream.Create("Version", (int)Version);
            e.AppendChild(versionElement);
            XmlElement inWaterElement = stream.Create("InWater", InWater);
            e.AppendChild(inWaterElement);
            XmlElement playerPositionElement = stream.Create("PlayerPosition", PlayerPosition);
            e.AppendChild(playerPositionElement);
            XmlElement playerSizeElement = stream.Create("PlayerSize", (int)PlayerSize);
            e.AppendChild(playerSizeElement);
            XmlElement timeElement = stream.Create("Time", Time);
            e.AppendChild(timeElement);
            XmlElement objectStatesElement = stream.Create<SaveObjectState>("ObjectStates", ObjectStates);
            e.AppendChild(objectStatesElement);
            XmlElement killedEnemiesElement = stream.Create("KilledEnemies", KilledEnemies);
            e.AppendChild(killedEnemiesElement);
            XmlElement levelScoreElement = stream.Create("LevelScore", LevelScore);
            e.AppendChild(levelScoreElement);
            XmlElement levelCoinsElement = stream.Create("LevelCoins", LevelCoins);
            e.AppendChild(levelCoinsElement);
            XmlElement levelIndexElement = stream.Create("LevelIndex", LevelIndex);
            e.AppendChild(levelIndexElement);
        }

        /// <summary>
        /// Field order must match Load(BinaryLoadStream).
        /// </summary>
        public void Save(BinarySaveStream stream)
        {
            // Eleven values, in the same order as Load(BinaryLoadStream). The enums are written as
            // int, which matches the ReadInt calls there.
            stream.Write(IsValid);
            stream.Write((int)Version);
            stream.Write(InWater);
            stream.Write(PlayerPosition);
            stream.Write((int)PlayerSize);
            stream.Write(Time);
            stream.Write<SaveObjectState>(ObjectStates);
            stream.Write(KilledEnemies);
            stream.Write(LevelScore);
            stream.Write(LevelCoins);
            stream.Write(LevelIndex);
        }

        /// <summary>
        /// Same name-matching walk as Account.Load. Only the fields that have elements are
        /// assigned, and a repeated element overwrites the earlier one.
        /// </summary>
        public void Load(XmlElement e, XmlLoadStream stream)
        {
            for (XmlElement element = e.FirstChild; element != null; element = e.GetNextSibling(element))
            {
                switch (element.Name)
                {
                    case "IsValid":
                        IsValid = stream.ReadBoolean(element);
                        break;
                    case "Version":
                        Version = (WorldVersion)stream.ReadInt(element);
                        break;
                    case "InWater":
                        InWater = stream.ReadBoolean(element);
                        break;
                    case "PlayerPosition":
                        PlayerPosition = stream.ReadVector3(element);
                        break;
                    case "PlayerSize":
                        PlayerSize = (PlayerSize)stream.ReadInt(element);
                        break;
                    case "Time":
                        Time = stream.ReadFloat(element);
                        break;
                    case "ObjectStates":
                        ObjectStates = stream.ReadSavableArray<SaveObjectState>(element, SaveObjectState.CreateSaveObjectState);
                        break;
                    case "KilledEnemies":
                        KilledEnemies = stream.ReadIntArray(element);
                        break;
                    case "LevelScore":
                        LevelScore = stream.ReadInt(element);
                        break;
                    case "LevelCoins":
                        LevelCoins = stream.ReadInt(element);
                        break;
                    case "LevelIndex":
                        LevelIndex = stream.ReadInt(element);
                        break;
                }
            }
        }

        /// <summary>
        /// Mirrors Save(BinarySaveStream) step for step. The profile's binary Load reads the
        /// account right after this, so a mismatch here also corrupts what the account reads.
        /// </summary>
        public void Load(BinaryLoadStream stream)
        {
            IsValid = stream.ReadBoolean();
            Version = (WorldVersion)stream.ReadInt();
            InWater = stream.ReadBoolean();
            PlayerPosition = stream.ReadVector3();
            PlayerSize = (PlayerSize)stream.ReadInt();
            Time = stream.ReadFloat();
            ObjectStates = stream.ReadSavableArray<SaveObjectState>(SaveObjectState.CreateSaveObjectState);
            KilledEnemies = stream.ReadIntArray();
            LevelScore = stream.ReadInt();
            LevelCoins = stream.ReadInt();
            LevelIndex = stream.ReadInt();
        }
    }

    /// <summary>
    /// Saved state of one SaveObject of a level (see DynamicCheckPoint.ObjectStates).
    /// </summary>
    [Serializable]
    public struct SaveObjectState : IStreamable
    {
        /// <summary>
        /// Position is a Vector2, so only x and y are kept for each object, while
        /// DynamicCheckPoint.PlayerPosition is a Vector3 and keeps z.
        /// </summary>
        public int Id;
        public bool Active;
        public Vector2 Position;

        /// <summary>
        /// Factory given to ReadSavableArray in both DynamicCheckPoint.Load methods. It is called
        /// once per stored entry to get a zeroed struct to fill.
        /// </summary>
        public static SaveObjectState CreateSaveObjectState()
        {
            return new SaveObjectState();
        }

        /// <summary>
        /// Three named elements, matched by the switch in Load(XmlElement, XmlLoadStream).
        /// </summary>
        public void Save(XmlElement e, XmlSaveStream stream)
        {
            XmlElement idElement = stream.Create("Id", Id);
            e.AppendChild(idElement);
            XmlElement activeElement = stream.Create("Active", Active);
            e.AppendChild(activeElement);
            XmlElement positionElement = stream.Create("Position", Position);
            e.AppendChild(positionElement);
        }

        /// <summary>
        /// Field order must match Load(BinaryLoadStream).
        /// </summary>
        public void Save(BinarySaveStream stream)
        {
            // Int, bool, Vector2, in the order Load(BinaryLoadStream) reads them.
            stream.Write(Id);
            stream.Write(Active);
            stream.Write(Position);
        }

        /// <summary>
        /// Missing elements leave the zeroed values from CreateSaveObjectState in place.
        /// </summary>
        public void Load(XmlElement e, XmlLoadStream stream)
        {
            for (XmlElement element = e.FirstChild; element != null; element = e.GetNextSibling(element))
            {
                switch (element.Name)
                {
                    case "Id":
                        Id = stream.ReadInt(element);
                        break;
                    case "Active":
                        Active = stream.ReadBoolean(element);
                        break;
                    case "Position":
                        Position = stream.ReadVector2(element);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the three values in the order they were written.
        /// </summary>
        public void Load(BinaryLoadStream stream)
        {
            Id = stream.ReadInt();
            Active = stream.ReadBoolean();
            Position = stream.ReadVector2();
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Set true by the setters. It goes back to false only in SetAsClean, which both Load methods
    /// call at their end.
    /// </summary>
    private bool _IsDirty;

    private string _UserId;
    private string _GoogleId;
    private float _TotalPlayTime;
    private Skill.Framework.IO.DateTime _LastSaveDateTime;
    private long _Score;
    private int _Coins;
    private int _Lifes;
    private int _Mushrooms;
    private PlayerSize _PlayerSize;
    private string _CurrentLevel1;
    private string _CurrentLevel2;
    private WorldVersion _World;
    private int _CompleteCount;
    private int _RealCompleteCount;
    private bool _BoughtMario1;
    private Characters _SelectedCharacter;
    private bool _Commented;
    private bool _Tutorial;
    private bool _GameReset;
    private bool _DisableAds;
    private int _LifeScore;
    /// <summary>
    /// Array reference shared with callers through Hiddens. Changing elements of the returned array
    /// in place changes the profile without marking it dirty.
    /// </summary>
    private int[] _Hiddens;
    private Skill.Framework.IO.DateTime _LastGiftTime;
    private int _GiftIndex;
    private int _LastServerGiftId;
    private Skill.Framework.IO.DateTime _NextFreeLifeTime;
    /// <summary>
    /// Struct value. Assigning it through CheckPoint copies the scalar fields, but its arrays stay
    /// shared with the caller.
    /// </summary>
    private DynamicCheckPoint _CheckPoint;
    private Account _ActiveAccount;

    #endregion

    #region Properties

    /// <summary>
    /// Read-only view of _IsDirty. Callers clear it through SetAsClean.
    /// </summary>
    public bool IsDirty { get { return _IsDirty; } }

    /// <summary>
    /// Id of the player's cloud save.
    /// </summary>
    public string UserId
    {
        // Strings compare by content with !=, so assigning an equal string leaves the dirty flag
        // alone. The other comparing setters behave the same for their value types.
        get { return _UserId; }
        set
        {
            if (_UserId != value)
            {
                _UserId = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Account (e-mail) the cloud save is linked to.
    /// </summary>
    public string GoogleId
    {
        get { return _GoogleId; }
        set
        {
            if (_GoogleId != value)
            {
                _GoogleId = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Seconds played, counted by SaveGame at each save.
    /// </summary>
    public float TotalPlayTime
    {
        get { return _TotalPlayTime; }
        set
        {
            // Floats compare exactly, so any change, however small, marks the profile dirty.
            if (_TotalPlayTime != value)
            {
                _TotalPlayTime = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Universal time of the last save.
    /// </summary>
    public Skill.Framework.IO.DateTime LastSaveDateTime
    {
        get { return _LastSaveDateTime; }
        // No equality check, so assigning the same time still marks the profile dirty.
        // LastGiftTime, NextFreeLifeTime, Hiddens and CheckPoint work the same way.
        set
        {
            _LastSaveDateTime = value;
            _IsDirty = true;
        }
    }

    /// <summary>
    /// The only 64-bit counter. It is written with the long overload and read with ReadLong in both
    /// forms, so changing its type means changing both Save and both Load methods.
    /// </summary>
    public long Score
    {
        get { return _Score; }
        set
        {
            if (_Score != value)
            {
                _Score = value;
                _IsDirty = true;
            }
        }
    }

    public int Coins
    {
        get { return _Coins; }
        set
        {
            if (_Coins != value)
            {
                _Coins = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// The setter checks no range, so any int is accepted, negatives included.
    /// </summary>
    public int Lifes
    {
        get { return _Lifes; }
        set
        {
            if (_Lifes != value)
            {
                _Lifes = value;
                _IsDirty = true;
            }
        }
    }

    public int Mushrooms
    {
        get { return _Mushrooms; }
        set
        {
            if (_Mushrooms != value)
            {
                _Mushrooms = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Size the player starts the next level with.
    /// </summary>
    public PlayerSize PlayerSize
    {
        get { return _PlayerSize; }
        set
        {
            if (_PlayerSize != value)
            {
                _PlayerSize = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Level to continue in SuperMario1 ("world{w}-{p}").
    /// </summary>
    public string CurrentLevel1
    {
        get { return _CurrentLevel1; }
        set
        {
            if (_CurrentLevel1 != value)
            {
                _CurrentLevel1 = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Level to continue in SuperMario2 ("world{w}-{p}").
    /// </summary>
    public string CurrentLevel2
    {
        get { return _CurrentLevel2; }
        set
        {
            if (_CurrentLevel2 != value)
            {
                _CurrentLevel2 = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Game version in play.
    /// </summary>
    public WorldVersion World
    {
        get { return _World; }
        set
        {
            if (_World != value)
            {
                _World = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Unlocks the characters up to this Characters value.
    /// </summary>
    public int CompleteCount
    {
        get { return _CompleteCount; }
        set
        {
            if (_CompleteCount != value)
            {
                _CompleteCount = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Times SuperMario2 was really finished.
    /// </summary>
    public int RealCompleteCount
    {
        get { return _RealCompleteCount; }
        set
        {
            if (_RealCompleteCount != value)
            {
                _RealCompleteCount = value;
                _IsDirty = true;
            }
        }
    }

    public bool BoughtMario1
    {
        get { return _BoughtMario1; }
        set
        {
            if (_BoughtMario1 != value)
            {
                _BoughtMario1 = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Stored as an int in both forms and cast back on load, without a range check.
    /// </summary>
    public Characters SelectedCharacter
    {
        get { return _SelectedCharacter; }
        set
        {
            if (_SelectedCharacter != value)
            {
                _SelectedCharacter = value;
                _IsDirty = true;
            }
        }
    }

    public bool Commented
    {
        get { return _Commented; }
        set
        {
            if (_Commented != value)
            {
                _Commented = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// True once the tutorial was seen.
    /// </summary>
    public bool Tutorial
    {
        get { return _Tutorial; }
        set
        {
            if (_Tutorial != value)
            {
                _Tutorial = value;
                _IsDirty = true;
            }
        }
    }

    public bool GameReset
    {
        get { return _GameReset; }
        set
        {
            if (_GameReset != value)
            {
                _GameReset = value;
                _IsDirty = true;
            }
        }
    }

    public bool DisableAds
    {
        get { return _DisableAds; }
        set
        {
            if (_DisableAds != value)
            {
                _DisableAds = value;
                _IsDirty = true;
            }
        }
    }

    public int LifeScore
    {
        get { return _LifeScore; }
        set
        {
            if (_LifeScore != value)
            {
                _LifeScore = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// Ids of the hidden 1-ups already found.
    /// </summary>
    public int[] Hiddens
    {
        // Replacing the array marks the profile dirty even when the same array is assigned again.
        get { return _Hiddens; }
        set
        {
            _Hiddens = value;
            _IsDirty = true;
        }
    }

    public Skill.Framework.IO.DateTime LastGiftTime
    {
        get { return _LastGiftTime; }
        set
        {
            _LastGiftTime = value;
            _IsDirty = true;
        }
    }

    /// <summary>
    /// Index of the next daily gift.
    /// </summary>
    public int GiftIndex
    {
        get { return _GiftIndex; }
        set
        {
            if (_GiftIndex != value)
            {
                _GiftIndex = value;
                _IsDirty = true;
            }
        }
    }

    public int LastServerGiftId
    {
        get { return _LastServerGiftId; }
        set
        {
            if (_LastServerGiftId != value)
            {
                _LastServerGiftId = value;
                _IsDirty = true;
            }
        }
    }

    /// <summary>
    /// When the free lives come (a year below 1000: none pending).
    /// </summary>
    public Skill.Framework.IO.DateTime NextFreeLifeTime
    {
        // Always marks the profile dirty, even when the time is unchanged.
        get { return _NextFreeLifeTime; }
        set
        {
            _NextFreeLifeTime = value;
            _IsDirty = true;
        }
    }

    public DynamicCheckPoint CheckPoint
    {
        // The getter returns a copy of the struct. Changing a field of that copy does not change
        // the profile or mark it dirty. Build the value and assign it back through the setter
        // instead.
        get { return _CheckPoint; }
        set
        {
            _CheckPoint = value;
            _IsDirty = true;
        }
    }

    /// <summary>
    /// Account with infinite lives and/or mushrooms, or null.
    /// </summary>
    public Account ActiveAccount
    {
        // Expiry is checked only here, when the property is read. For example, with StartDate ten
        // days ago and Days 7, TotalDays is about 10, which is at least 7, so the account is
        // dropped; with Days 30 and a start 29.5 days ago it stays. The drop goes through the
        // setter, so a read that expires the account also marks the profile dirty.
        get
        {
            // The account (its StartDate in universal time) is over once its Days have passed.
            if (_ActiveAccount != null && (System.DateTime.UtcNow - _ActiveAccount.StartDate.ToSystem()).TotalDays >= _ActiveAccount.Days)
                ActiveAccount = null;
            // Null when no account is set or when the check above just cleared it.
            return _ActiveAccount;
        }
        set
        {
            // Account is a class with no equality operator of its own, so this compares
            // references. A new Account with the same fields still counts as a change.
            if (_ActiveAccount != value)
            {
                _ActiveAccount = value;
                _IsDirty = true;
            }
        }
    }

    #endregion

    #region Save / Load

    /// <summary>
    /// Clears only the flag. No data changes.
    /// </summary>
    public void SetAsClean()
    {
        _IsDirty = false;
    }

    /// <summary>
    /// Factory in the same shape as the nested Create... methods. The new profile has null strings,
    /// arrays and account, and zero counters.
    /// </summary>
    public static Profile CreateProfile()
    {
        return new Profile();
    }

    /// <summary>
    /// Writes 28 named elements from the backing fields, not the properties. So saving does not run
    /// the ActiveAccount expiry check, an expired account is written as it stands, and the dirty
    /// flag is left as it was.
    /// </summary>
    public void Save(XmlElement e, XmlSaveStream stream)
    {
        XmlElement userIdElement = stream.Create("UserId", _UserId);
        e.AppendChild(userIdElement);
        XmlElement googleIdElement = stream.Create("GoogleId", _GoogleId);
        e.AppendChild(googleIdElement);
        XmlElement totalPlayTimeElement = stream.Create("TotalPlayTime", _TotalPlayTime);
        e.AppendChild(totalPlayTimeElement);
        XmlElement lastSaveDateTimeElement = stream.Create<Skill.Framework.IO.DateTime>("LastSaveDateTime", _LastSaveDateTime);
        e.AppendChild(lastSaveDateTimeElement);
        XmlElement scoreElement = stream.Create("Score", _Score);
        e.AppendChild(scoreElement);
        XmlElement coinsElement = stream.Create("Coins", _Coins);
        e.AppendChild(coinsElement);
        XmlElement lifesElement = stream.Create("Lifes", _Lifes);
        e.AppendChild(lifesElement);
        XmlElement mushroomsElement = stream.Create("Mushrooms", _Mushrooms);
        e.AppendChild(mushroomsElement);
        XmlElement playerSizeElement = stream.Create("PlayerSize", (int)_PlayerSize);
        e.AppendChild(playerSizeElement);
        XmlElement currentLevel1Element = stream.Create("CurrentLevel1", _CurrentLevel1);
        e.AppendChild(currentLevel1Element);
        XmlElement currentLevel2Element = stream.Create("CurrentLevel2", _CurrentLevel2);
        e.AppendChild(currentLevel2Element);
        XmlElement worldElement = stream.Create("World", (int)_World);
        e.AppendChild(worldElement);
        XmlElement completeCountElement = stream.Create("CompleteCount", _CompleteCount);
        e.AppendChild(completeCountElement);
        XmlElement realCompleteCountElement = stream.Create("RealCompleteCount", _RealCompleteCount);
        e.AppendChild(realCompleteCountElement);
        XmlElement boughtMario1Element = stream.Create("BoughtMario1", _BoughtMario1);
        e.AppendChild(boughtMario1Element);
        XmlElement selectedCharacterElement = stream.Create("SelectedCharacter", (int)_SelectedCharacter);
        e.AppendChild(selectedCharacterElement);
        XmlElement commentedElement = stream.Create("Commented", _Commented);
        e.AppendChild(commentedElement);
        XmlElement tutorialElement = stream.Create("Tutorial", _Tutorial);
        e.AppendChild(tutorialElement);
        XmlElement gameResetElement = stream.Create("GameReset", _GameReset);
        e.AppendChild(gameResetElement);
        XmlElement disableAdsElement = stream.Create("DisableAds", _DisableAds);
        e.AppendChild(disableAdsElement);
        XmlElement lifeScoreElement = stream.Create("LifeScore", _LifeScore);
        e.AppendChild(lifeScoreElement);
        XmlElement hiddensElement = stream.Create("Hiddens", _Hiddens);
        e.AppendChild(hiddensElement);
        XmlElement lastGiftTimeElement = stream.Create<Skill.Framework.IO.DateTime>("LastGiftTime", _LastGiftTime);
        e.AppendChild(lastGiftTimeElement);
        XmlElement giftIndexElement = stream.Create("GiftIndex", _GiftIndex);
        e.AppendChild(giftIndexElement);
        XmlElement lastServerGiftIdElement = stream.Create("LastServerGiftId", _LastServerGiftId);
        e.AppendChild(lastServerGiftIdElement);
        XmlElement nextFreeLifeTimeElement = stream.Create<Skill.Framework.IO.DateTime>("NextFreeLifeTime", _NextFreeLifeTime);
        e.AppendChild(nextFreeLifeTimeElement);
        XmlElement checkPointElement = stream.Create<DynamicCheckPoint>("CheckPoint", _CheckPoint);
        e.AppendChild(checkPointElement);
        // Writes the raw field, so an account that has run out is kept until ActiveAccount is next
        // read.
        XmlElement activeAccountElement = stream.Create<Account>("ActiveAccount", _ActiveAccount);
        e.AppendChild(activeAccountElement);
    }

    /// <summary>
    /// Field order must match Load(BinaryLoadStream).
    /// </summary>
    public void Save(BinarySaveStream stream)
    {
        // 28 values in a row: strings, numbers, flags, enums as int, DateTimes, the checkpoint and
        // the account. Load(BinaryLoadStream) must read the same types in the same order, or every
        // later value is misread.
        stream.Write(_UserId);
        stream.Write(_GoogleId);
        stream.Write(_TotalPlayTime);
        stream.Write<Skill.Framework.IO.DateTime>(_LastSaveDateTime);
        stream.Write(_Score);
        stream.Write(_Coins);
        stream.Write(_Lifes);
        stream.Write(_Mushrooms);
        stream.Write((int)_PlayerSize);
        stream.Write(_CurrentLevel1);
        stream.Write(_CurrentLevel2);
        stream.Write((int)_World);
        stream.Write(_CompleteCount);
        stream.Write(_RealCompleteCount);
        stream.Write(_BoughtMario1);
        stream.Write((int)_SelectedCharacter);
        stream.Write(_Commented);
        stream.Write(_Tutorial);
        stream.Write(_GameReset);
        stream.Write(_DisableAds);
        stream.Write(_LifeScore);
        stream.Write(_Hiddens);
        stream.Write<Skill.Framework.IO.DateTime>(_LastGiftTime);
        stream.Write(_GiftIndex);
        stream.Write(_LastServerGiftId);
        stream.Write<Skill.Framework.IO.DateTime>(_NextFreeLifeTime);
        stream.Write<DynamicCheckPoint>(_CheckPoint);
        stream.Write<Account>(_ActiveAccount);
    }

    /// <summary>
    /// Assigns backing fields directly, so no setter marks anything dirty during the load. A
    /// repeated element overwrites the earlier value.
    /// </summary>
    public void Load(XmlElement e, XmlLoadStream stream)
    {
        // Fields are matched by name in any order; a missing one keeps its current value.
        for (XmlElement element = e.FirstChild; element != null; element = e.GetNextSibling(element))
        {
            switch (element.Name)
            {
                case "UserId":
                    _UserId = stream.ReadString(element);
                    break;
                case "GoogleId":
                    _GoogleId = stream.ReadString(element);
                    break;
                case "TotalPlayTime":
                    _TotalPlayTime = stream.ReadFloat(element);
                    break;
                case "LastSaveDateTime":
                    _LastSaveDateTime = stream.ReadSavable<Skill.Framework.IO.DateTime>(element, Skill.Framework.IO.DateTime.CreateDateTime);
                    break;
                case "Score":
                    _Score = stream.ReadLong(element);
                    break;
                case "Coins":
                    _Coins = stream.ReadInt(element);
                    break;
                case "Lifes":
                    _Lifes = stream.ReadInt(element);
                    break;
                case "Mushrooms":
                    _Mushrooms = stream.ReadInt(element);
                    break;
                case "PlayerSize":
                    _PlayerSize = (PlayerSize)stream.ReadInt(element);
                    break;
                case "CurrentLevel1":
                    _CurrentLevel1 = stream.ReadString(element);
                    break;
                case "CurrentLevel2":
                    _CurrentLevel2 = stream.ReadString(element);
                    break;
                case "World":
                    _World = (WorldVersion)stream.ReadInt(element);
                    break;
                case "CompleteCount":
                    _CompleteCount = stream.ReadInt(element);
                    break;
                case "RealCompleteCount":
                    _RealCompleteCount = stream.ReadInt(element);
                    break;
                case "BoughtMario1":
                    _BoughtMario1 = stream.ReadBoolean(element);
                    break;
                case "SelectedCharacter":
                    _SelectedCharacter = (Characters)stream.ReadInt(element);
                    break;
                case "Commented":
                    _Commented = stream.ReadBoolean(element);
                    break;
                case "Tutorial":
                    _Tutorial = stream.ReadBoolean(element);
                    break;
                case "GameReset":
                    _GameReset = stream.ReadBoolean(element);
                    break;
                case "DisableAds":
                    _DisableAds = stream.ReadBoolean(element);
                    break;
                case "LifeScore":
                    _LifeScore = stream.ReadInt(element);
                    break;
                case "Hiddens":
                    _Hiddens = stream.ReadIntArray(element);
                    break;
                case "LastGiftTime":
                    _LastGiftTime = stream.ReadSavable<Skill.Framework.IO.DateTime>(element, Skill.Framework.IO.DateTime.CreateDateTime);
                    break;
                case "GiftIndex":
                    _GiftIndex = stream.ReadInt(element);
                    break;
                case "LastServerGiftId":
                    _LastServerGiftId = stream.ReadInt(element);
                    break;
                case "NextFreeLifeTime":
                    _NextFreeLifeTime = stream.ReadSavable<Skill.Framework.IO.DateTime>(element, Skill.Framework.IO.DateTime.CreateDateTime);
                    break;
                case "CheckPoint":
                    _CheckPoint = stream.ReadSavable<DynamicCheckPoint>(element, DynamicCheckPoint.CreateDynamicCheckPoint);
                    break;
                case "ActiveAccount":
                    _ActiveAccount = stream.ReadSavable<Account>(element, Account.CreateAccount);
                    break;
            }
        }
        // Clears the flag after the fields are assigned, so IsDirty is false after a load, even if
        // the profile had changes that were never saved.
        SetAsClean();
    }

    /// <summary>
    /// Unlike the XML form, every field is overwritten, in the exact order Save(BinarySaveStream)
    /// wrote them.
    /// </summary>
    public void Load(BinaryLoadStream stream)
    {
        _UserId = stream.ReadString();
        _GoogleId = stream.ReadString();
        _TotalPlayTime = stream.ReadFloat();
        _LastSaveDateTime = stream.ReadSavable<Skill.Framework.IO.DateTime>(Skill.Framework.IO.DateTime.CreateDateTime);
        _Score = stream.ReadLong();
        _Coins = stream.ReadInt();
        _Lifes = stream.ReadInt();
        _Mushrooms = stream.ReadInt();
        _PlayerSize = (PlayerSize)stream.ReadInt();
        _CurrentLevel1 = stream.ReadString();
        _CurrentLevel2 = stream.ReadString();
        _World = (WorldVersion)stream.ReadInt();
        _CompleteCount = stream.ReadInt();
        _RealCompleteCount = stream.ReadInt();
        _BoughtMario1 = stream.ReadBoolean();
        _SelectedCharacter = (Characters)stream.ReadInt();
        _Commented = stream.ReadBoolean();
        _Tutorial = stream.ReadBoolean();
        _GameReset = stream.ReadBoolean();
        _DisableAds = stream.ReadBoolean();
        _LifeScore = stream.ReadInt();
        _Hiddens = stream.ReadIntArray();
        _LastGiftTime = stream.ReadSavable<Skill.Framework.IO.DateTime>(Skill.Framework.IO.DateTime.CreateDateTime);
        _GiftIndex = stream.ReadInt();
        _LastServerGiftId = stream.ReadInt();
        _NextFreeLifeTime = stream.ReadSavable<Skill.Framework.IO.DateTime>(Skill.Framework.IO.DateTime.CreateDateTime);
        // The checkpoint and the account are read as nested savables with their factories, and
        // each consumes its own fields in turn. The account is last, so only its own order matters
        // after the checkpoint.
        _CheckPoint = stream.ReadSavable<DynamicCheckPoint>(DynamicCheckPoint.CreateDynamicCheckPoint);
        _ActiveAccount = stream.ReadSavable<Account>(Account.CreateAccount);
        // Same reason as the XML load: the loaded state counts as unchanged.
        SetAsClean();
    }

    #endregion
}

/*
 * Holds a persistent game state in memory (bought and unlocked ids, upgrade levels, currency
 * balances, entity counts and timed tasks) and turns it into XML text and back. Load parses text
 * into the private SaveDatabase records and indexes them in sorted lists and dictionaries. The
 * public mutators change those same record objects, set IsChanged and raise change events. Update
 * runs every task on a timer, applying each repeat that has come due and dropping finished tasks,
 * and Save rebuilds a SaveDatabase snapshot from the live records. Task objects reach their
 * records only through the shared _ProcessingTaskData field. UniversalTime.Instance must exist
 * before Load or task creation.
 */
using System;
using System.Collections.Generic;
using Skill.Framework.IO;
using UnityEngine;

namespace Skill.Framework.Managers
{
    /// <summary>
    /// The dictionaries hold the same record objects that Save copies out, so a change made through
    /// any method here goes straight into the next save. The Database's own mutators set IsChanged
    /// when they actually change something. Task methods such as Reduce or AddRepeatCount do not
    /// set it. Only Load and Save clear it.
    /// </summary>
    public class Database : Entity
    {
        #region Tasks
        /// <summary>
        /// BuyAtFinish charges RepeatPrice as each repeat executes. BuyAtBegin charges every repeat
        /// when CreateTask runs and refunds the repeats that have not elapsed when CancelTask runs.
        /// The value is saved as its int, so these explicit numbers must not change.
        /// </summary>
        public enum TaskPriceMode
        {
            BuyAtFinish = 0,
            BuyAtBegin = 1,
        }

        /// <summary>
        /// Saved as an int with implicit values 0, 1 and 2, so reordering or inserting members
        /// would change the meaning of tasks already saved.
        /// </summary>
        public enum TaskAction
        {
            AddEntity,
            UpgradeEntity,
            SetEntityCount
        }

        /// <summary>
        /// Signature of TasksCompleted. The sender is the Database that ran the tasks.
        /// </summary>
        public delegate void TasksCompleteHandler(Database sender, TasksCompleteEventArgs args);
        /// <summary>
        /// Carries every task that finished its last repeat during one Database.Update pass.
        /// Several tasks can arrive in one array.
        /// </summary>
        public class TasksCompleteEventArgs : EventArgs
        {
            public Task[] Tasks { get; private set; }
            public TasksCompleteEventArgs(Task[] tasks)
            {
                Tasks = tasks;
            }
        }
        #endregion

        #region Data
        /// <summary>
        /// A flat snapshot of the whole store. Each record writes XML children under short tag
        /// names and binary fields in a fixed order. The XML loaders match by tag, skip unknown
        /// tags and leave a missing field at its prior value. The binary loaders read positionally,
        /// so they must mirror their Save exactly.
        /// </summary>
        [Serializable]
        private class SaveDatabase : IStreamable
        {
            [Serializable]
            public class UpgradeData : IStreamable
            {
                /// <summary>
                /// Level of one upgrade, keyed by Id in _UpgradeCounts. It is saved under the tags
                /// "Id" and "LvL".
                /// </summary>
                public int Id;
                public int Level;
                public UpgradeData()
                {
                }

                public static UpgradeData CreateUpgradeData()
                {
                    return new UpgradeData();
                }

                public void Save(XmlElement e, XmlSaveStream stream)
                {
                    XmlElement idElement = stream.Create("Id", Id);
                    e.AppendChild(idElement);

                    XmlElement levelElement = stream.Create("LvL", Level);
                    e.AppendChild(levelElement);
                }

                public void Save(BinarySaveStream stream)
                {
                    stream.Write(Id);
                    stream.Write(Level);
                }

                public void Load(XmlElement e, XmlLoadStream stream)
                {
                    for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                    {
                        string name = child.Name;
                        if (name != null)
                        {
                            if (name == "Id")
                            {
                                Id = stream.ReadInt(child);
                                continue;
                            }
                            else if (name == "LvL")
                            {
                                Level = stream.ReadInt(child);
                                continue;
                            }
                        }
                    }
                }

                /// <summary>
                /// Reads Id then Level, the same order Save(BinarySaveStream) writes them.
                /// </summary>
                public void Load(BinaryLoadStream stream)
                {
                    Id = stream.ReadInt();
                    Level = stream.ReadInt();
                }
            }
            [Serializable]
            public class CurrencyData : IStreamable
            {
                /// <summary>
                /// Type is saved through its int value, so the numbers of CurrencyType are part of
                /// the save format. Count is cast to uint for both formats.
                /// </summary>
                public CurrencyType Type;
                public SafeUInt Count;
                public CurrencyData()
                {
                }

                public static CurrencyData CreateCurrencyData()
                {
                    return new CurrencyData();
                }

                public void Save(XmlElement e, XmlSaveStream stream)
                {
                    XmlElement typeElement = stream.Create("Tp", (int)Type);
                    e.AppendChild(typeElement);

                    XmlElement countElement = stream.Create("Ct", (uint)Count);
                    e.AppendChild(countElement);
                }

                public void Save(BinarySaveStream stream)
                {
                    stream.Write((int)Type);
                    stream.Write((uint)Count);
                }

                public void Load(XmlElement e, XmlLoadStream stream)
                {
                    for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                    {
                        string name = child.Name;
                        if (name != null)
                        {
                            if (name == "Tp")
                            {
                                // Casts the stored int straight back to CurrencyType. A number
                                // with no matching member still loads and becomes a dictionary key
                                // as it is.
                                Type = (CurrencyType)stream.ReadInt(child);
                                continue;
                            }
                            else if (name == "Ct")
                            {
                                Count = (SafeUInt)stream.ReadUInt(child);
                                continue;
                            }
                        }
                    }
                }

                /// <summary>
                /// Reads Type then Count, the order Save(BinarySaveStream) writes them.
                /// </summary>
                public void Load(BinaryLoadStream stream)
                {
                    Type = (CurrencyType)stream.ReadInt();
                    Count = (SafeUInt)stream.ReadUInt();
                }
            }
            [Serializable]
            public class EntityData : IStreamable
            {
                /// <summary>
                /// Count of one entity, keyed by EntityId in _EntityCounts. It is saved as an int
                /// under "Ed" and "Co".
                /// </summary>
                public int EntityId;
                public SafeInt Count;
                public EntityData()
                {
                }

                public static EntityData CreateEntityData()
                {
                    return new EntityData();
                }

                public void Save(XmlElement e, XmlSaveStream stream)
                {
                    XmlElement entityIdElement = stream.Create("Ed", EntityId);
                    e.AppendChild(entityIdElement);

                    XmlElement countElement = stream.Create("Co", (int)Count);
                    e.AppendChild(countElement);
                }

                public void Save(BinarySaveStream stream)
                {
                    stream.Write(EntityId);
                    stream.Write((int)Count);
                }

                public void Load(XmlElement e, XmlLoadStream stream)
                {
                    for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                    {
                        string name = child.Name;
                        if (name != null)
                        {
                            if (name == "Ed")
                            {
                                EntityId = stream.ReadInt(child);
                                continue;
                            }
                            else if (name == "Co")
                            {
                                Count = (SafeInt)stream.ReadInt(child);
                                continue;
                            }
                        }
                    }
                }

                /// <summary>
                /// Reads EntityId then Count, the order Save(BinarySaveStream) writes them.
                /// </summary>
                public void Load(BinaryLoadStream stream)
                {
                    EntityId = stream.ReadInt();
                    Count = (SafeInt)stream.ReadInt();
                }
            }
            [Serializable]
            public class TaskData : IStreamable
            {
                /// <summary>
                /// State of one timed task. StartTime is the UniversalTime wall clock at creation,
                /// Interval is the number of seconds per repeat, and RepeatCount is the number of
                /// repeats planned. ExecuteCount counts the repeats already applied to the
                /// database, so a reloaded task resumes from where it stopped.
                /// </summary>
                public string Name;
                public int ItemId;
                public Skill.Framework.IO.DateTime StartTime;
                public float Interval;
                public int RepeatCount;
                public int ActionValue;
                public TaskAction Action;
                public Database.TaskPriceMode PriceMode;
                public string Tag;
                public Price RepeatPrice;
                public bool Reducible;
                public int ExecuteCount;
                public TaskData()
                {
                }

                public static TaskData CreateTaskData()
                {
                    return new TaskData();
                }

                /// <summary>
                /// Writes all twelve fields as children with two- or three-letter tags. StartTime
                /// and RepeatPrice are written as nested savables.
                /// </summary>
                public void Save(XmlElement e, XmlSaveStream stream)
                {
                    XmlElement nameElement = stream.Create("Na", Name);
                    e.AppendChild(nameElement);

                    XmlElement itemIdElement = stream.Create("II", ItemId);
                    e.AppendChild(itemIdElement);

                    XmlElement startTimeElement = stream.Create("ST", StartTime);
                    e.AppendChild(startTimeElement);

                    XmlElement intervalElement = stream.Create("IV", Interval);
                    e.AppendChild(intervalElement);

                    XmlElement repeatCountElement = stream.Create("RC", RepeatCount);
                    e.AppendChild(repeatCountElement);

                    XmlElement actionValueElement = stream.Create("AV", ActionValue);
                    e.AppendChild(actionValueElement);

                    XmlElement actionElement = stream.Create("AC", (int)Action);
                    e.AppendChild(actionElement);

                    XmlElement priceModeElement = stream.Create("PM", (int)PriceMode);
                    e.AppendChild(priceModeElement);

                    XmlElement tagElement = stream.Create("Tag", Tag);
                    e.AppendChild(tagElement);

                    XmlElement repeatPriceElement = stream.Create("RP", RepeatPrice);
                    e.AppendChild(repeatPriceElement);

                    XmlElement reducibleElement = stream.Create("RD", Reducible);
                    e.AppendChild(reducibleElement);

                    XmlElement executeCountElement = stream.Create("EC", ExecuteCount);
                    e.AppendChild(executeCountElement);
                }

                /// <summary>
                /// The field order here is the binary format. Load(BinaryLoadStream) reads in
                /// exactly this order.
                /// </summary>
                public void Save(BinarySaveStream stream)
                {
                    stream.Write(Name);
                    stream.Write(ItemId);
                    stream.Write(StartTime);
                    stream.Write(Interval);
                    stream.Write(RepeatCount);
                    stream.Write(ActionValue);
                    stream.Write((int)Action);
                    stream.Write((int)PriceMode);
                    stream.Write(Tag);
                    stream.Write(RepeatPrice);
                    stream.Write(Reducible);
                    stream.Write(ExecuteCount);
                }

                public void Load(XmlElement e, XmlLoadStream stream)
                {
                    for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                    {
                        string name = child.Name;
                        if (name != null)
                        {
                            switch (name)
                            {
                            case "Na":
                                Name = stream.ReadString(child);
                                continue;
                            case "II":
                                ItemId = stream.ReadInt(child);
                                continue;
                            case "ST":
                                // StartTime and RepeatPrice are rebuilt through their Create
                                // factories rather than read as plain values.
                                StartTime = stream.ReadSavable(child, Skill.Framework.IO.DateTime.CreateDateTime);
                                continue;
                            case "IV":
                                Interval = stream.ReadFloat(child);
                                continue;
                            case "RC":
                                RepeatCount = stream.ReadInt(child);
                                continue;
                            case "AV":
                                ActionValue = stream.ReadInt(child);
                                continue;
                            case "AC":
                                Action = (TaskAction)stream.ReadInt(child);
                                continue;
                            case "PM":
                                PriceMode = (Database.TaskPriceMode)stream.ReadInt(child);
                                continue;
                            case "Tag":
                                Tag = stream.ReadString(child);
                                continue;
                            case "RP":
                                RepeatPrice = stream.ReadSavable(child, Price.CreatePrice);
                                continue;
                            case "RD":
                                Reducible = stream.ReadBoolean(child);
                                continue;
                            case "EC":
                                ExecuteCount = stream.ReadInt(child);
                                continue;
                            }
                        }
                    }
                }

                /// <summary>
                /// Mirrors Save(BinarySaveStream) field for field. Adding a field means changing
                /// both methods in the same position.
                /// </summary>
                public void Load(BinaryLoadStream stream)
                {
                    Name = stream.ReadString();
                    ItemId = stream.ReadInt();
                    StartTime = stream.ReadSavable(Skill.Framework.IO.DateTime.CreateDateTime);
                    Interval = stream.ReadFloat();
                    RepeatCount = stream.ReadInt();
                    ActionValue = stream.ReadInt();
                    Action = (TaskAction)stream.ReadInt();
                    PriceMode = (Database.TaskPriceMode)stream.ReadInt();
                    Tag = stream.ReadString();
                    RepeatPrice = stream.ReadSavable(Price.CreatePrice);
                    Reducible = stream.ReadBoolean();
                    ExecuteCount = stream.ReadInt();
                }
            }
            /// <summary>
            /// Ids recorded by Buy(int) and Unlock. Database keeps them in SortedIntList form while
            /// running.
            /// </summary>
            public int[] Bought;
            public int[] Unlocks;
            public UpgradeData[] Upgrades;
            public CurrencyData[] Currencies;
            public EntityData[] Entities;
            public TaskData[] Tasks;
            public SaveDatabase()
            {
            }

            public static SaveDatabase CreateSaveDatabase()
            {
                return new SaveDatabase();
            }

            public void Save(XmlElement e, XmlSaveStream stream)
            {
                XmlElement boughtElement = stream.Create("Bt", Bought);
                e.AppendChild(boughtElement);

                XmlElement unlocksElement = stream.Create("Uls", Unlocks);
                e.AppendChild(unlocksElement);

                XmlElement upgradesElement = stream.Create("Ups", Upgrades);
                e.AppendChild(upgradesElement);

                XmlElement currenciesElement = stream.Create("Cus", Currencies);
                e.AppendChild(currenciesElement);

                XmlElement entitiesElement = stream.Create("Ens", Entities);
                e.AppendChild(entitiesElement);

                XmlElement tasksElement = stream.Create("Ts", Tasks);
                e.AppendChild(tasksElement);
            }

            public void Save(BinarySaveStream stream)
            {
                stream.Write(Bought);
                stream.Write(Unlocks);
                stream.Write(Upgrades);
                stream.Write(Currencies);
                stream.Write(Entities);
                stream.Write(Tasks);
            }

            /// <summary>
            /// Fills whichever arrays are present. LoadSaveData sets every array to empty
            /// beforehand, so a missing tag leaves an empty array rather than null.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling(child))
                {
                    string name = child.Name;
                    if (name != null)
                    {
                        switch (name)
                        {
                        case "Bt":
                            Bought = stream.ReadIntArray(child);
                            continue;
                        case "Uls":
                            Unlocks = stream.ReadIntArray(child);
                            continue;
                        case "Ups":
                            Upgrades = stream.ReadSavableArray(child, UpgradeData.CreateUpgradeData);
                            continue;
                        case "Cus":
                            Currencies = stream.ReadSavableArray(child, CurrencyData.CreateCurrencyData);
                            continue;
                        case "Ens":
                            Entities = stream.ReadSavableArray(child, EntityData.CreateEntityData);
                            continue;
                        case "Ts":
                            Tasks = stream.ReadSavableArray(child, TaskData.CreateTaskData);
                            continue;
                        }
                    }
                }
            }

            /// <summary>
            /// Reads the six arrays in the order Save(BinarySaveStream) writes them.
            /// </summary>
            public void Load(BinaryLoadStream stream)
            {
                Bought = stream.ReadIntArray();
                Unlocks = stream.ReadIntArray();
                Upgrades = stream.ReadSavableArray(UpgradeData.CreateUpgradeData);
                Currencies = stream.ReadSavableArray(CurrencyData.CreateCurrencyData);
                Entities = stream.ReadSavableArray(EntityData.CreateEntityData);
                Tasks = stream.ReadSavableArray(TaskData.CreateTaskData);
            }
        }
        #endregion

        #region Task
        /// <summary>
        /// Shared handoff slot between Database and Task. CreateTask, FindTask and Save set it
        /// around a single call into a Task and then reset it to null, so it is expected to stay
        /// null outside those calls.
        /// </summary>
        private SaveDatabase.TaskData _ProcessingTaskData = null;
        /// <summary>
        /// Runtime view of one TaskData. Timing works on Unity's Time.time: _StartTime is the
        /// Time.time at which the task would have begun, and Duration is Interval × RepeatCount.
        /// The repeats that are due follow from elapsed time, while IsCompleted follows from
        /// ExecuteCount, which only Update advances.
        /// </summary>
        public class Task
        {
            Database _Database;
            SaveDatabase.TaskData _Data;
            float _StartTime;
            float _Duration;
            float _CompleteTime;
            /// <summary>
            /// Only Database can build a Task, by placing the record in _ProcessingTaskData first.
            /// Otherwise the constructor throws.
            /// </summary>
            internal Task(Database database)
            {
                _Database = database;
                if (_Database._ProcessingTaskData == null)
                    throw new InvalidOperationException("tasks must be created with database");

                _Data = _Database._ProcessingTaskData;
                // Converts the wall-clock age of the task into Time.time. For example, with a
                // start 90 seconds ago and Time.time at 10, _StartTime is −80, so repeats that
                // came due while the game was closed count at once. A start in the future is
                // clamped to an age of 0.
                _StartTime = Time.time - (float)Math.Max(0, (UniversalTime.Instance.Now - _Data.StartTime.ToSystem()).TotalSeconds);
                CalcDuration();
            }
            /// <summary>
            /// Shrinks Interval so that every repeat fits in the time already elapsed, minus 0.01
            /// so that Counter reaches RepeatCount. With 20 seconds elapsed and 4 repeats, Interval
            /// becomes 4.99 and Counter becomes floor(20 / 4.99) = 4. The repeats are applied at
            /// the next Database.Update pass, not here.
            /// </summary>
            public void FinishNow()
            {
                float elapsedTime = Time.time - _StartTime;
                _Data.Interval = (elapsedTime / _Data.RepeatCount) - 0.01f;
                CalcDuration();
            }
            /// <summary>
            /// 0 zero does not change  1 finishes now
            /// </summary>
            public void Reduce(float factor)
            {
                // Throws unless the task was created or marked Reducible.
                if (!_Data.Reducible)
                    throw new InvalidOperationException("Task is not reducible");

                // Factor is clamped to 0..1. A factor of exactly 1 goes through FinishNow, because
                // a zero interval would make the repeat arithmetic divide by zero.
                factor = Mathf.Clamp01(factor);
                if (factor == 1)
                {
                    FinishNow();
                    return;
                }
                // Scales Interval by (1 − factor): 60 seconds with factor 0.25 becomes 45. Past
                // repeats shrink too, so Counter can jump. With 100 seconds elapsed and Interval
                // 60, Counter is 1; after factor 0.5 Interval is 30 and Counter is 3.
                _Data.Interval = _Data.Interval - _Data.Interval * factor;
                CalcDuration();
            }
            /// <summary>
            /// Duration and CompleteTime are cached, so every change to Interval or RepeatCount
            /// must be followed by this call.
            /// </summary>
            private void CalcDuration()
            {
                _Duration = _Data.Interval * _Data.RepeatCount;
                _CompleteTime = _StartTime + _Duration;
            }
            public void AddRepeatCount(int count)
            {
                // Throws for a count below 1.
                if (count < 1)
                    throw new ArgumentOutOfRangeException("count must be greater than zero");
                _Data.RepeatCount += count;
                CalcDuration();
            }
            /// <summary>
            /// Removes only repeats that Counter has not reached yet and returns the number
            /// actually removed. With RepeatCount 5, Counter 2 and a request for 10, it removes 3
            /// and leaves RepeatCount at 2. Once Counter reaches RepeatCount, it removes nothing
            /// and returns 0.
            /// </summary>
            public int RemoveRepeatCount(int count)
            {
                if (count < 1)
                    throw new ArgumentOutOfRangeException("count must be greater than zero");

                int pendingRepeatCount = Mathf.Max(0, _Data.RepeatCount - Counter);
                count = Mathf.Min(count, pendingRepeatCount);
                _Data.RepeatCount -= count;
                if (count > 0)
                    CalcDuration();
                return count;
            }
            /// <summary>
            /// Exposes this task's record to Database by writing it into the shared slot. Save
            /// reads the slot immediately after each call.
            /// </summary>
            internal void Process()
            {
                _Database._ProcessingTaskData = _Data;
            }
            #region Properties
            public string Name
            {
                get { return _Data.Name; }
            }
            public int ItemId
            {
                get { return _Data.ItemId; }
            }

            public TaskAction Action
            {
                get { return _Data.Action; }
            }
            public TaskPriceMode PriceMode
            {
                get { return _Data.PriceMode; }
            }
            public int RepeatCount
            {
                get { return _Data.RepeatCount; }
            }
            public string Tag
            {
                get { return _Data.Tag; }
            }
            /// <summary>
            /// Duration and CompleteTime are Time.time spans and points, recomputed by
            /// CalcDuration.
            /// </summary>
            public float Duration
            {
                get { return _Duration; }
            }
            public float CompleteTime
            {
                get { return _CompleteTime; }
            }
            public float ElapsedTime
            {
                get { return Time.time - _StartTime; }
            }
            /// <summary>
            /// Goes negative once the whole Duration has passed and is not clamped.
            /// </summary>
            public float TimeLeftToComplete
            {
                get { return _Duration - ElapsedTime; }
            }
            public float TimeLeftToNextRepeat
            {
                get { return NextRepeatTime - Time.time; }
            }
            /// <summary>
            /// Start of the repeat after the current one. With Interval 30 and 45 seconds elapsed,
            /// floor(1.5) + 1 = 2, so the result is _StartTime + 60.
            /// </summary>
            public float NextRepeatTime
            {
                get { return _StartTime + (Mathf.Floor(ElapsedTime / _Data.Interval) + 1) * _Data.Interval; }
            }
            /// <summary>
            /// Number of whole intervals elapsed. It is not capped at RepeatCount and keeps growing
            /// after the last repeat.
            /// </summary>
            public int Counter
            {
                get
                {
                    float elapsedTime = Time.time - _StartTime;
                    return Mathf.FloorToInt(elapsedTime / _Data.Interval);
                }
            }
            /// <summary>
            /// Driven by ExecuteCount, so a task whose time has run out still reads as not
            /// completed until Update applies its repeats. Lowering RepeatCount through
            /// RemoveRepeatCount can make this true without a further repeat.
            /// </summary>
            public bool IsCompleted
            {
                get { return _Data.ExecuteCount >= _Data.RepeatCount; }
            }
            /// <summary>
            /// Elapsed share of Duration, clamped to 0..1.
            /// </summary>
            public float TotalProgress
            {
                get { return Mathf.Clamp01(ElapsedTime / _Duration); }
            }
            /// <summary>
            /// Share of the current interval already elapsed, clamped to 0..1. It is derived from
            /// NextRepeatTime.
            /// </summary>
            public float CurrentRepeatProgress
            {
                get { return Mathf.Clamp01(1 - TimeLeftToNextRepeat / _Data.Interval); }
            }
            public bool Reducible
            {
                get { return _Data.Reducible; }
                set { _Data.Reducible = value; }
            }
            /// <summary>
            /// For BuyAtBegin, this is RepeatPrice for each repeat that Counter has not reached.
            /// With 5 repeats, Counter 2 and a price count of 40, it gives 3 × 40 = 120. For
            /// BuyAtFinish the count is 0. The currency comes from RepeatPrice in both modes.
            /// </summary>
            public Price TotalPriceLeft
            {
                get
                {
                    Price price = _Data.RepeatPrice;
                    if (_Data.PriceMode == TaskPriceMode.BuyAtBegin)
                        price.Count = Mathf.Max(0, _Data.RepeatCount - Counter) * _Data.RepeatPrice.Count;
                    else
                        price.Count = 0;
                    return price;
                }
            }
            #endregion
            #region Update
            /// <summary>
            /// Catches up every repeat due since the last call, up to RepeatCount. With
            /// ExecuteCount 1, Counter 4 and RepeatCount 3, it runs Execute twice, ExecuteCount
            /// reaches 3, and Complete is raised. Nothing happens while Counter has not passed
            /// ExecuteCount.
            /// </summary>
            internal void Update()
            {
                int counter = Counter;
                if (counter > _Data.ExecuteCount)
                {
                    counter = Mathf.Min(counter, _Data.RepeatCount);
                    for (int k = _Data.ExecuteCount; k < counter; k++)
                        Execute();
                    if (IsCompleted)
                        OnComplete();
                }
            }
            /// <summary>
            /// Applies one repeat of the action to the database, then counts it. These database
            /// calls raise their own change events and set IsChanged.
            /// </summary>
            private void Execute()
            {
                switch(_Data.Action)
                {
                    case TaskAction.AddEntity:
                        _Database.AddEntity(_Data.ItemId, _Data.ActionValue);
                    break;
                    case TaskAction.UpgradeEntity:
                        // UpgradeEntity adds ActionValue levels to the current level. A missing
                        // upgrade starts from level 0.
                        _Database.SetUpgradeLevel(_Data.ItemId, _Database.GetUpgradeLevel(_Data.ItemId) + _Data.ActionValue);
                        break;
                    case TaskAction.SetEntityCount:
                        _Database.SetEntityCount(_Data.ItemId, _Data.ActionValue);
                        break;
                }

                // Charges RepeatPrice with ActionValue as the count. Buy throws for a count below
                // 1 and returns false, without charging, when the balance is short. That result is
                // not checked here, so the repeat is still applied and counted.
                if (PriceMode == TaskPriceMode.BuyAtFinish)
                    _Database.Buy(_Data.RepeatPrice, _Data.ActionValue);

                // Counting after the action is what keeps Update from applying the same repeat
                // again.
                _Data.ExecuteCount++;
            }
            #endregion
            /// <summary>
            /// Compares the record in the shared slot with this task field by field, leaving out
            /// Reducible and ExecuteCount. It returns false when the slot is empty. Merge uses it,
            /// through FindTask, to avoid adding the same task twice.
            /// </summary>
            internal bool IsSameTask()
            {
                if (_Database._ProcessingTaskData != null)
                {
                    if (_Database._ProcessingTaskData.Name != _Data.Name)
                        return false;
                    if (_Database._ProcessingTaskData.ItemId != _Data.ItemId)
                        return false;
                    if (_Database._ProcessingTaskData.StartTime != _Data.StartTime)
                        return false;
                    if (_Database._ProcessingTaskData.Interval != _Data.Interval)
                        return false;
                    if (_Database._ProcessingTaskData.RepeatCount!= _Data.RepeatCount)
                        return false;
                    if (_Database._ProcessingTaskData.ActionValue != _Data.ActionValue)
                        return false;
                    if (_Database._ProcessingTaskData.Action != _Data.Action)
                        return false;
                    if (_Database._ProcessingTaskData.PriceMode != _Data.PriceMode)
                        return false;
                    if (_Database._ProcessingTaskData.Tag != _Data.Tag)
                        return false;
                    if (_Database._ProcessingTaskData.RepeatPrice != _Data.RepeatPrice)
                        return false;
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Raised from Update in the pass where the last repeat is applied. Database then drops
            /// the task from its list.
            /// </summary>
            public event Action Complete;
            private void OnComplete()
            {
                if (Complete != null)
                    Complete();
            }
        }
        #endregion
        /// <summary>
        /// Ids passed to Buy(int), kept sorted and without duplicates.
        /// </summary>
        private SortedIntList _Bought = new SortedIntList();
        private SortedIntList _Unlocks = new SortedIntList();
        /// <summary>
        /// Keyed by upgrade id. The values are the records that Save copies out.
        /// </summary>
        private Dictionary<int, SaveDatabase.UpgradeData> _UpgradeCounts = new Dictionary<int, SaveDatabase.UpgradeData>();
        /// <summary>
        /// Keyed by currency type. An entry is created only for a positive amount, and an absent
        /// entry reads as 0.
        /// </summary>
        private Dictionary<CurrencyType, SaveDatabase.CurrencyData> _CurrencyCounts = new Dictionary<CurrencyType, SaveDatabase.CurrencyData>();
        private Dictionary<int, SaveDatabase.EntityData> _EntityCounts = new Dictionary<int, SaveDatabase.EntityData>();
        /// <summary>
        /// Per-currency cap used by AddCurrency, indexed by the int value of CurrencyType. Awake
        /// sets it up.
        /// </summary>
        private uint[] _MaxCurrencies;
        /// <summary>
        /// Tasks that are still running. _NotCompletedTasks and _CompletedTasks are scratch lists
        /// that Update refills on each pass.
        /// </summary>
        private List<Task> _Tasks = new List<Task>();
        private List<Task> _NotCompletedTasks = new List<Task>();
        private List<Task> _CompletedTasks = new List<Task>();
        /// <summary>
        /// Paces task processing. Update restarts it after each pass and TimeToNextUpdate reads
        /// from it.
        /// </summary>
        private TimeWatch _UpdateTaskIntervalTW;

        public Database()
        {
        }

        /// <summary>
        /// True if database changed since last load/save
        /// </summary>
        public bool IsChanged { get; private set; }
        /// <summary>
        /// Raised after tasks processed
        /// </summary>
        public event EventHandler Tick;
        /// <summary>
        /// Raised at the end of every task pass, after TasksCompleted.
        /// </summary>
        protected virtual void OnTick()
        {
            if (Tick != null)
                Tick(this, EventArgs.Empty);
        }
        /// <summary>
        /// Raised if one or more task is completed(completed means all repeats)
        /// </summary>
        public event TasksCompleteHandler TasksCompleted;
        /// <summary>
        /// Wraps the completed tasks in event args for TasksCompleted.
        /// </summary>
        protected virtual void OnTasksCompleted(Task[] tasks)
        {
            if (TasksCompleted != null)
                TasksCompleted(this, new TasksCompleteEventArgs(tasks));
        }
        #region Core Methods
        /// <summary>
        /// Creates 20 cap slots, all set to uint.MaxValue, so no currency is capped until
        /// SetMaxCurrencyLimit runs. A CurrencyType value of 20 or more would fall outside this
        /// array. DontDestroyOnLoad keeps the object alive across scene loads, and
        /// SetDatabase(this) comes from the base class.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _MaxCurrencies = new uint[20];
            for (int k = 0; k < _MaxCurrencies.Length; k++)
                _MaxCurrencies[k] = uint.MaxValue;
            
            DontDestroyOnLoad( gameObject);
            SetDatabase(this);
        }
        /// <summary>
        /// Fails early when no UniversalTime exists, because every Task converts its start time
        /// through it.
        /// </summary>
        protected virtual void Start()
        {
            if (UniversalTime.Instance == null)
                throw new InvalidOperationException("can not find instance of UniversalTime");
        }
        /// <summary>
        /// Seconds until the next task pass, read from the pacing timer.
        /// </summary>
        public float TimeToNextUpdate
        {
            get { return _UpdateTaskIntervalTW.TimeLeft; }
        }
        /// <summary>
        /// Runs a task pass whenever the timer is over. Each task applies its due repeats, and
        /// finished tasks are reported together in one TasksCompleted event. The next pass is
        /// scheduled for the next whole second of Time.time.
        /// </summary>
        protected virtual void Update()
        {
            if(_UpdateTaskIntervalTW.IsOver)
            {
                float time = 1;
                foreach (Task task in _Tasks)
                {
                    task.Update();
                    // Remaining fraction of the current second. With Time.time at 12.3 this gives
                    // 0.7. If there are no tasks, time keeps the value 1.
                    time = 1 - (Time.time - Mathf.Floor(Time.time));
                    if(task.IsCompleted)
                    {
                        _CompletedTasks.Add(task);
                        IsChanged = true;
                    }
                    else
                        _NotCompletedTasks.Add(task);
                }
                // Swaps the lists so that _Tasks holds only unfinished tasks. The old _Tasks list
                // is cleared and reused as scratch for the next pass.
                var swap = _NotCompletedTasks;
                _NotCompletedTasks = _Tasks;
                _Tasks = swap;
                _NotCompletedTasks.Clear();
                
                // The array is copied before the list is cleared, so handlers keep their tasks.
                if(_CompletedTasks.Count > 0)
                {
                    OnTasksCompleted(_CompletedTasks.ToArray());
                    _CompletedTasks.Clear();
                }

                _UpdateTaskIntervalTW.Begin(time);
                OnTick();
            }
        }

        /// <summary>
        /// Combines another save with the current state instead of replacing it. Ids are united,
        /// upgrade levels, currency balances and entity counts keep the larger value, and tasks are
        /// added when no matching task is already running. Records that are new get inserted as the
        /// parsed objects themselves. The result is marked as changed.
        /// </summary>
        public void Merge(string oldSave)
        {
            SaveDatabase data = LoadSaveData(oldSave);

            if (data.Bought != null)
                for (int k = 0; k < data.Bought.Length; k++)
                {
                    if (!_Bought.Contains(data.Bought[k]))
                        _Bought.Add(data.Bought[k]);
                }

            if (data.Unlocks != null)
                for (int k = 0; k < data.Unlocks.Length; k++)
                {
                    if (!_Unlocks.Contains(data.Unlocks[k]))
                        _Unlocks.Add(data.Unlocks[k]);
                }

            if (data.Upgrades != null)
                for (int k = 0; k < data.Upgrades.Length; k++)
                {
                    // Keeps the higher level. Current level 2 and saved level 5 give 5.
                    if (!_UpgradeCounts.ContainsKey(data.Upgrades[k].Id))
                        _UpgradeCounts.Add(data.Upgrades[k].Id, data.Upgrades[k]);
                    else
                    {
                        SaveDatabase.UpgradeData d = _UpgradeCounts[data.Upgrades[k].Id];
                        d.Level = Mathf.Max(d.Level, data.Upgrades[k].Level);
                    }
                }

            if (data.Currencies != null)
                for (int k = 0; k < data.Currencies.Length; k++)
                {
                    if (!_CurrencyCounts.ContainsKey(data.Currencies[k].Type))
                        _CurrencyCounts.Add(data.Currencies[k].Type, data.Currencies[k]);
                    else
                    {
                        SaveDatabase.CurrencyData d = _CurrencyCounts[data.Currencies[k].Type];
                        // Keeps the larger balance; the cap is not applied here.
                        if (d.Count < data.Currencies[k].Count)
                            d.Count = data.Currencies[k].Count;
                    }
                }

            if (data.Entities != null)
                for (int k = 0; k < data.Entities.Length; k++)
                {
                    if (!_EntityCounts.ContainsKey(data.Entities[k].EntityId))
                        _EntityCounts.Add(data.Entities[k].EntityId, data.Entities[k]);
                    else
                    {
                        SaveDatabase.EntityData d = _EntityCounts[data.Entities[k].EntityId];
                        if (d.Count < data.Entities[k].Count)
                            d.Count = data.Entities[k].Count;
                    }
                }

            if (data.Tasks != null)
                for (int k = 0; k < data.Tasks.Length; k++)
                {
                    // A task counts as already present when IsSameTask matches, which compares the
                    // recorded fields other than Reducible and ExecuteCount.
                    if (FindTask(data.Tasks[k]) == null)
                            _Tasks.Add(CreateTask(data.Tasks[k]));
                }

            IsChanged = true;
        }
        /// <summary>
        /// Puts the record in the shared slot so that each Task can compare itself, and clears the
        /// slot afterwards. It returns the first match or null.
        /// </summary>
        private Task FindTask(SaveDatabase.TaskData data)
        {
            Task beSameTask = null;
            _ProcessingTaskData = data;
            foreach (Task task in _Tasks)
            {
                if (task.IsSameTask())
                {
                    beSameTask = task;
                    break;
                }
            }
            _ProcessingTaskData = null;
            return beSameTask;
        }
        /// <summary>
        /// Always returns a SaveDatabase whose arrays are at least empty. Null or empty text gives
        /// an empty state. Text that fails to parse is logged and reset to empty, so a half-read
        /// save is never kept.
        /// </summary>
        private SaveDatabase LoadSaveData(string savedContent)
        {
            SaveDatabase data = new SaveDatabase();

            DefaultSaveData(data);
            if (!string.IsNullOrEmpty(savedContent))
            {
                try
                {
                    SaveUtil.LoadFromXmlContent(data, savedContent);
                }
                catch (Exception exc)
                {
                    Debug.Log(exc.Message);
                    DefaultSaveData(data);
                }
            }
            return data;
        }
        /// <summary>
        /// Replaces the whole state with the parsed save and rebuilds every task from its record,
        /// so task timing resumes from the saved StartTime and ExecuteCount. It requires
        /// UniversalTime. IsChanged is cleared, then OnLoaded runs.
        /// </summary>
        public void Load(string savedContent)
        {
            if (UniversalTime.Instance == null)
                throw new InvalidOperationException("can not find instance of UniversalTime");

            SaveDatabase data = LoadSaveData(savedContent);
        
            _Bought.Clear();
            _Bought.AddRange(data.Bought);
            _Unlocks.Clear();
            _Unlocks.AddRange(data.Unlocks);
            
            _UpgradeCounts.Clear();
            // The records go into dictionaries with Add, so two saved records with the same key
            // make Load throw partway through.
            for (int k = 0; k < data.Upgrades.Length; k++)
                _UpgradeCounts.Add(data.Upgrades[k].Id, data.Upgrades[k]);
            
            _CurrencyCounts.Clear();
            for (int k = 0; k < data.Currencies.Length; k++)
                _CurrencyCounts.Add(data.Currencies[k].Type, data.Currencies[k]);
            
            _EntityCounts.Clear();
            for (int k = 0; k < data.Entities.Length; k++)
                _EntityCounts.Add(data.Entities[k].EntityId, data.Entities[k]);

            _Tasks.Clear();
            for (int k = 0; k < data.Tasks.Length; k++)
                _Tasks.Add(CreateTask(data.Tasks[k]));
        
            IsChanged = false;

            OnLoaded();
        }
        /// <summary>
        /// Hook for subclasses, called after Load has rebuilt everything.
        /// </summary>
        protected virtual void OnLoaded()
        {
        }
        /// <summary>
        /// Sets all six arrays to empty so that readers never have to check for null.
        /// </summary>
        private void DefaultSaveData(SaveDatabase save)
        {
            save.Bought = new int[0];
            save.Unlocks = new int[0];
            save.Upgrades = new SaveDatabase.UpgradeData[0];
            save.Currencies = new SaveDatabase.CurrencyData[0];
            save.Entities = new SaveDatabase.EntityData[0];
            save.Tasks = new SaveDatabase.TaskData[0];
        }
        /// <summary>
        /// Builds a fresh snapshot from the live records and returns it as XML text, clearing
        /// IsChanged. Records are shared, not copied, so a later change to the live state can alter
        /// this snapshot object, but not the returned string.
        /// </summary>
        public string Save()
        {
            SaveDatabase save = new SaveDatabase();
            save.Bought = _Bought.ToArray();
            save.Unlocks = _Unlocks.ToArray();

            save.Upgrades = new SaveDatabase.UpgradeData[_UpgradeCounts.Count];
            _UpgradeCounts.Values.CopyTo(save.Upgrades, 0);

            save.Currencies = new SaveDatabase.CurrencyData[_CurrencyCounts.Count];
            _CurrencyCounts.Values.CopyTo(save.Currencies, 0);

            save.Entities = new SaveDatabase.EntityData[_EntityCounts.Count];
            _EntityCounts.Values.CopyTo(save.Entities, 0);

            save.Tasks = new SaveDatabase.TaskData[_Tasks.Count];
            for (int k = 0; k < _Tasks.Count; k++)
            {
                // Process places the task's record in the shared slot, and the record is read back
                // on the next line. This is the only way Save reaches a Task's data.
                _Tasks[k].Process();
                save.Tasks[k] = _ProcessingTaskData;
            }
            _ProcessingTaskData = null;

            IsChanged = false;
            return SaveUtil.SaveToXmlContent(save);
        }
        #endregion
        #region Upgrade
        /// <summary>
        /// Get upgrade level
        /// </summary>
        /// <param name="upgradeId">upgrade Id. Zero means invalid id.</param>
        internal int GetUpgradeLevel(int upgradeId)
        {
            // Returns 0 for an id with no record.
            SaveDatabase.UpgradeData upgradeData;
            if (_UpgradeCounts.TryGetValue(upgradeId, out upgradeData))
                return upgradeData.Level;
            else
                return 0;
        }
        /// <summary>
        /// Set upgrade level
        /// </summary>
        /// <param name="upgradeId">upgrade Id. Zero means invalid id.</param>
        internal void SetUpgradeLevel(int upgradeId, int level)
        {
            // An existing record is updated to any level, including 0 or below. A new record is
            // created only for a positive level, so setting 0 on an unknown id changes nothing.
            SaveDatabase.UpgradeData upgradeData;
            if (_UpgradeCounts.TryGetValue(upgradeId, out upgradeData))
            {
                if (upgradeData.Level != level)
                {
                    upgradeData.Level = level;
                    IsChanged = true;
                }
            }
            else if (level > 0)
            {
                _UpgradeCounts.Add(upgradeId, new SaveDatabase.UpgradeData()
                {
                    Id = upgradeId,
                    Level = level,
                });
                IsChanged = true;
            }
        }
        #endregion
        #region Unlocks
        /// <summary>
        /// Unlocked ids are kept in the sorted list.
        /// </summary>
        public bool IsUnlocked(int id)
        {
            return _Unlocks.Contains(id);
        }
        /// <summary>
        /// Adding an id that is already present does nothing and leaves IsChanged as it was.
        /// </summary>
        public void Unlock(int id)
        {
            if (!_Unlocks.Contains(id))
            {
                _Unlocks.Add(id);
                IsChanged = true;
            }
        }
        /// <summary>
        /// Returns whether the id was present. IsChanged is set only when it was.
        /// </summary>
        public bool Lock(int id)
        {
            bool locked = _Unlocks.Remove(id);
            if (locked)
                IsChanged = true;
            return locked;
        }
        #endregion
        #region Buy & Sell
        ///Item methods

        public bool IsBought(int id)
        {
            // Bought ids are kept in a separate list from unlocked ids.
            return _Bought.Contains(id);
        }
        /// <summary>
        /// Adding an id that is already bought does nothing.
        /// </summary>
        public void Buy(int id)
        {
            if (!_Bought.Contains(id))
            {
                _Bought.Add(id);
                IsChanged = true;
            }
        }
        /// <summary>
        /// Returns whether the id was present. IsChanged is set only when it was.
        /// </summary>
        public bool Sell(int id)
        {
            bool selled = _Bought.Remove(id);
            if (selled)
                IsChanged = true;
            return selled;
        }
        ///Price methods
        public bool CanBuy(Price price)
        {
            // Throws for a negative price. Otherwise it compares the balance with a single unit
            // and changes nothing.
            if (price.Count < 0)
                throw new ArgumentOutOfRangeException("price count must be non negative");

            return GetCurrencyCount(price.Currency) >= price.Count;
        }
        /// <summary>
        /// Charges count × price.Count all at once, or nothing at all. With a price count of 40 and
        /// a count of 3, it charges 120 only if the balance is at least 120. A zero cost passes and
        /// leaves the balance alone.
        /// </summary>
        public bool Buy(Price price, int count= 1)
        {
            if (price.Count < 0)
                throw new ArgumentOutOfRangeException("price count must be non negative");
            if (count < 1)
                throw new ArgumentOutOfRangeException("count must be greater than zero");

            int cost = price.Count * count;
            if (GetCurrencyCount(price.Currency) >= cost)
            {
                AddCurrency(price.Currency, cost * -1);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Throws if the item is already bought. On success it deducts the price and records the
        /// id.
        /// </summary>
        public bool Buy(DbItem entity, Price price)
        {
            if (IsBought(entity.Id))
                throw new ArgumentException("entity already bought");
            if (price.Count < 0)
                throw new ArgumentOutOfRangeException("price count must be non negative");

            if (GetCurrencyCount(price.Currency) >= price.Count)
            {
                AddCurrency(price.Currency, price.Count * -1);
                Buy(entity.Id);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Throws unless the upgrade can level up. On success it deducts the price and raises
        /// CurrentLevel by one on the given object.
        /// </summary>
        public bool Upgrade(EntityUpgrade entityUpgrade, Price price)
        {
            if (!entityUpgrade.CanLevelUp)
                throw new ArgumentException("entityUpgrade can not levelup");
            if (price.Count < 0)
                throw new ArgumentOutOfRangeException("price count must be non negative");

            if (GetCurrencyCount(price.Currency) >= price.Count)
            {
                AddCurrency(price.Currency, price.Count * -1);
                entityUpgrade.CurrentLevel++;
                IsChanged = true;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Credits count × price.Count through AddCurrency, so the currency cap can cut the amount
        /// credited.
        /// </summary>
        public void Sell(Price price, int count = 1)
        {
            if (price.Count < 0)
                throw new ArgumentOutOfRangeException("price count must be non negative");
            if (count < 1)
                throw new ArgumentOutOfRangeException("count must be greater than zero");

            int cost = price.Count * count;
            AddCurrency(price.Currency, cost);
        }
        /// <summary>
        /// Throws if the item was never bought. Otherwise it credits the price and removes the id.
        /// </summary>
        public void Sell(DbItem entity, Price price)
        {
            if (!IsBought(entity.Id))
                throw new ArgumentException("entity is not bought before");
            if (price.Count < 0)
                throw new ArgumentOutOfRangeException("price count must be non negative");

            AddCurrency(price.Currency, price.Count);
            Sell(entity.Id);
        }
        #endregion
        #region Currency
        ///Currency methods
        public event Action<Database, CurrencyType> CurrencyChanged;
        /// <summary>
        /// Every currency change marks the store as changed before the event handlers run.
        /// </summary>
        protected virtual void OnCurrencyChanged(CurrencyType type)
        {
            IsChanged = true;
            if (CurrencyChanged != null)
                CurrencyChanged(this, type);
        }
        /// <summary>
        /// Returns 0 for a currency type with no entry.
        /// </summary>
        public uint GetCurrencyCount(CurrencyType type)
        {
            SaveDatabase.CurrencyData coinData;

            if (_CurrencyCounts.TryGetValue(type, out coinData))
                return (uint)coinData.Count;
            else
                return 0;
        }
        /// <summary>
        /// Sets the balance directly without applying the cap. A new entry is created only for a
        /// positive count. The event is raised only when the readable value actually changed.
        /// </summary>
        public void SetCurrencyCount(CurrencyType type, uint count)
        {
            var oldValue = GetCurrencyCount(type);

            SaveDatabase.CurrencyData coinData;
            if (_CurrencyCounts.TryGetValue(type, out coinData))
                coinData.Count = count;
            else if (count > 0)
            {
                coinData = new SaveDatabase.CurrencyData() { Type = type, Count = count };
                _CurrencyCounts.Add(type, coinData);
            }

            var currentValue = GetCurrencyCount(type);
            if (oldValue != currentValue)
                OnCurrencyChanged(type);
        }
        /// <summary>
        /// Adds coin to database
        /// </summary>
        /// <param name="count">how much?</param>
        public void AddCurrency(CurrencyType type, int count)
        {
            // A count of 0 returns at once, with no event.
            if (count == 0)
                return;

            SaveDatabase.CurrencyData coinData;
            if (_CurrencyCounts.TryGetValue(type, out coinData))
            {
                if (count >= 0)
                {
                    //total coin
                    coinData.Count += (uint)count;
                    
                    // A positive amount is capped. With a balance of 800, an addition of 500 and a
                    // cap of 1000, the result is 1000.
                    uint limit = GetMaxCurrencyLimit(type);

                    if (coinData.Count > limit)
                        coinData.Count = (SafeUInt)limit;
                }
                else
                {
                    // A negative amount bottoms out at zero. With a balance of 30 and a count of
                    // −50, the result is 0.
                    count = count * -1;
                    if (coinData.Count >= count)
                        coinData.Count -= (uint)count;
                    else
                        coinData.Count = 0;
                }
            }
            else if (count > 0)
            {
                coinData = new SaveDatabase.CurrencyData() { Type = type, Count = (uint)count };
                _CurrencyCounts.Add(type, coinData);
            }

            // Reached with no entry only when the type was unknown and the count negative. Nothing
            // is created in that case.
            if (coinData == null)
                return;

            if (coinData.Count < 0)
                coinData.Count = 0;

            // Raised whenever an entry exists, even if the cap or the zero floor left the balance
            // as it was.
            OnCurrencyChanged(type);
        }
        /// <summary>
        /// Reads the cap slot for the type, which is uint.MaxValue unless it was set.
        /// </summary>
        public uint GetMaxCurrencyLimit(CurrencyType type)
        {
            return _MaxCurrencies[(int)type];
        }
        /// <summary>
        /// Only later calls to AddCurrency respect the new cap. An existing balance above it is
        /// left as it is.
        /// </summary>
        public void SetMaxCurrencyLimit(CurrencyType type, uint limit)
        {
            _MaxCurrencies[(int)type] = limit;
        }
        #endregion
        #region Entity
        public  event Action<Database, int> EntityCountChanged;
        /// <summary>
        /// Every entity count change marks the store as changed before the event handlers run.
        /// </summary>
        protected virtual void OnEntityCountChanged(int entityId)
        {
            IsChanged = true;
            if (EntityCountChanged != null)
                EntityCountChanged(this, entityId);
        }
        /// <summary>
        /// Returns 0 for an entity with no record.
        /// </summary>
        public int GetEntityCount(int entityId)
        {
            SaveDatabase.EntityData entityData;
            
            if (_EntityCounts.TryGetValue(entityId, out entityData))
                return (int)entityData.Count;
            else
                return 0;
        }
        /// <summary>
        /// Throws for a negative count. A new record is created only for a positive count, and the
        /// event is raised only when the value changed.
        /// </summary>
        public void SetEntityCount(int entityId, int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("currency count must be non negative");

            var oldValue = GetEntityCount(entityId);

            SaveDatabase.EntityData entityData;
            if (_EntityCounts.TryGetValue(entityId, out entityData))
                entityData.Count = count;
            else if (count > 0)
            {
                entityData = new SaveDatabase.EntityData() { EntityId = entityId, Count = count };
                _EntityCounts.Add(entityId, entityData);
            }

            if (entityData != null)
            {
                var currentValue = GetEntityCount(entityId);
                if (oldValue != currentValue)
                    OnEntityCountChanged(entityId);
            }
        }
        /// <summary>
        /// Adds entity to database
        /// </summary>
        /// <param name="count">how much?</param>
        public bool AddEntity(int entityId, int count)
        {
            // A count of 0 returns false and does nothing.
            if (count == 0)
                return false;

            SaveDatabase.EntityData entityData;
            if (_EntityCounts.TryGetValue(entityId, out entityData))
            {
                //total entity
                entityData.Count += (SafeInt)count;
            }
            else if (count > 0)
            {
                entityData = new SaveDatabase.EntityData() { EntityId = entityId, Count = count };
                _EntityCounts.Add(entityId, entityData);
            }

            // The count bottoms out at zero. With 3 held and −5 added, the result is 0. It returns
            // true and raises the event whenever a record exists, even if the floor left it
            // unchanged.
            if (entityData != null)
            {
                if (entityData.Count < 0)
                    entityData.Count = 0;

                OnEntityCountChanged(entityId);
                return true;
            }
            return false;
        }
        public bool AddEntity(int entityId, Price unitPrice, int count)
        {
            // Currency is charged before the count is raised, and a purchase the balance cannot pay
            // adds nothing. A negative count refunds only the units actually removed.
            if (count > 0 && !Buy(unitPrice, count))
                return false;
            // The count is read before the change so the refund can use the difference. With 3
            // held and a count of −5, the new count is 0, so 3 units of unitPrice are refunded.
            int oldCount = GetEntityCount(entityId);
            if (AddEntity(entityId, count))
            {
                if (count < 0 && oldCount > GetEntityCount(entityId))
                    Sell(unitPrice, oldCount - GetEntityCount(entityId));
                return true;
            }
            return false;
        }
        #endregion
        #region Task
        /// <summary>
        /// Builds a Task by placing the record in the shared slot for the constructor and clearing
        /// it afterwards.
        /// </summary>
        private Task CreateTask(SaveDatabase.TaskData data)
        {
            _ProcessingTaskData = data;
            Task task = new Task(this);
            _ProcessingTaskData = null;
            return task;
        }
        /// <summary>
        /// Returns the unfinished tasks for an item as a new array, which may be empty. Completed
        /// tasks still in the list are skipped.
        /// </summary>
        public Task[] GetTasksById(int itemId)
        {
            List<Task> tasks = new List<Task>();
            foreach (Task task in _Tasks)
            {
                if(!task.IsCompleted)
                    if (task.ItemId == itemId)
                        tasks.Add(task);
            }
            return tasks.ToArray();
        }
        /// <summary>
        /// Returns the first unfinished task matching both item and tag, or null.
        /// </summary>
        public Task GetTaskById(int itemId, string tag)
        {
            foreach (Task task in _Tasks)
            {
                if (!task.IsCompleted)
                    if (task.ItemId == itemId && task.Tag == tag)
                        return task;
            }
            return null;
        }
        /// <summary>
        /// Returns the unfinished tasks with this name as a new array.
        /// </summary>
        public Task[] GetTasksByName(string name)
        {
            List<Task> tasks = new List<Task>();
            foreach (Task task in _Tasks)
            {
                if (!task.IsCompleted)
                    if (task.Name == name)
                        tasks.Add(task);
            }
            return tasks.ToArray();
        }
        /// <summary>
        /// Returns the unfinished tasks with this tag as a new array.
        /// </summary>
        public Task[] GetTasksByTag(string tag)
        {
            List<Task> tasks = new List<Task>();
            foreach (Task task in _Tasks)
            {
                if (!task.IsCompleted)
                    if (task.Tag == tag)
                        tasks.Add(task);
            }
            return tasks.ToArray();
        }
        /// <summary>
        /// Create a new task
        /// </summary>
        /// <param name="name">identifier name</param>
        /// <param name="itemId">entity id</param>
        /// <param name="interval">repeat interval</param>
        /// <param name="repeatCount">remove count of entity after count</param>
        /// <param name="tag">custom string data</param>
        public bool CreateTask(string name, int itemId, float interval, int repeatCount, TaskAction action, int actionValue, TaskPriceMode priceMode, Price price, string tag = null, bool reducible = false)
        {
            // Interval has a floor of 0.1 seconds and RepeatCount a floor of 1, so an interval of
            // 0 becomes 0.1. The start time is the current UniversalTime.
            SaveDatabase.TaskData taskData = new SaveDatabase.TaskData() 
                { Name=name, 
                    ItemId = itemId, 
                    StartTime = new Skill.Framework.IO.DateTime(UniversalTime.Instance.Now), 
                    Interval = Mathf.Max(0.1f, interval), 
                    RepeatCount = Mathf.Max(1, repeatCount),
                    ActionValue = actionValue,
                    Action = action,

                    PriceMode = priceMode, 
                    RepeatPrice = price, 
                    Tag = tag,
                    Reducible = reducible,
                    ExecuteCount = 0
                };
            Task newTask = CreateTask(taskData);
            // Charges the prepaid total for BuyAtBegin tasks, e.g. 5 repeats × 40 = 200 at Counter
            // 0, and a task the balance cannot pay is not listed. For BuyAtFinish the count is zero
            // and no currency changes.
            if (!Buy(newTask.TotalPriceLeft, 1))
                return false;
            _Tasks.Add(newTask);
            IsChanged = true;
            return true;
        }
        /// <summary>
        /// A task that is not in the list, including one Update has already dropped, is ignored.
        /// For BuyAtBegin, the repeats Counter has not reached are refunded. For BuyAtFinish the
        /// refund count is 0 and no currency changes.
        /// </summary>
        public void CancelTask(Task task)
        {
            if (_Tasks.Remove(task))
            {
                IsChanged = true;
                Sell(task.TotalPriceLeft, 1);
            }
        }
        #endregion
    }
}

/*
 * Upgrade component whose level progress is stored in the Database under its Id, while the level
 * definitions (name, duration, prices) are serialized on the component. Level values run from 0 to
 * Levels.Length, where Levels.Length means fully upgraded, and NextLevel uses the current level as
 * an index into Levels.
 */
using System;
using Skill.Framework.IO;

namespace Skill.Framework.Managers
{
    [Serializable]
    public class EntityUpgrade : DbItem
    {
        [Serializable]
        public class UpgradeLevel
        {
            public string Name;
            public float Duration;
            public Price[] Prices;
        }

        /// <summary>
        /// levels
        /// </summary>
        public UpgradeLevel[] Levels;

        /// <summary>
        /// current level
        /// </summary>
        public int CurrentLevel
        {
            get
            {
                return Database.GetUpgradeLevel(Id);
            }
            // Clamps to 0..Levels.Length; with 3 levels, setting 5 stores 3 and setting -1 stores
            // 0.
            set
            {
                if(value < 0)
                {
                    value = 0;
                }
                else if(value > Levels.Length)
                {
                    value = Levels.Length;
                }

                Database.SetUpgradeLevel(Id, value);
            }
        }

        /// <summary>
        /// true if there is a next level
        /// </summary>
        public bool CanLevelUp
        {
            get
            {
                return CurrentLevel < Levels.Length;
            }
        }

        /// <summary>
        /// returns the next level
        /// </summary>
        public UpgradeLevel NextLevel
        {
            get
            {
                var currentLevel = CurrentLevel;
                // With current level 2 of 3 levels this returns Levels[2]; at 3 it throws instead,
                // so check CanLevelUp first.
                if(currentLevel < Levels.Length)
                {
                    return Levels[currentLevel];
                }
                else
                {
                    throw new InvalidOperationException("upgrade has not any next levels");
                }
            }
        }
    }
}

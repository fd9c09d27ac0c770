using UnityEngine;
using Skill.Framework.Modules;

namespace Skill.Framework.Modules
{
    public class Formula : MonoBehaviour
    {
        public int StartValue;

        /// <summary>
        /// Each Range covers the levels after the previous Level up to its own Level, and each of
        /// those levels adds Multiplier to the total. Every method walks Ranges in order, so Levels
        /// must ascend.
        /// </summary>
        public Range[] Ranges = new Range[] { 
            new Range() { Level = 199, Multiplier = 50 } ,
            new Range() { Level = 299, Multiplier = 500 } ,
            new Range() { Level = 999999, Multiplier = 1000 } 
        };


        [System.Serializable]
        public class Range
        {
            [HideInInspector]
            public string Name;
            public int Level;
            public int Multiplier;
        }

        private void OnValidate()
        {
            if (Ranges != null)
            {
                for (int i = 0; i < Ranges.Length; i++)
                {
                    if (Ranges[i] != null)
                    {
                        if (Ranges[i].Level < 1)
                            Ranges[i].Level = 1;

                        // Every step size is kept at 1 or more, since the methods below divide by it.
                        if (Ranges[i].Multiplier < 1)
                            Ranges[i].Multiplier = 1;

                        // This is the label shown for each element in the inspector.
                        Ranges[i].Name = string.Format("<= Level {0}", Ranges[i].Level);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current input value diff.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetIndex( int value )
        {
            value = Mathf.Max(0, value - 1);
            int start = StartValue;
            int previousLevel = 0;

            for (int i = 0; i < Ranges.Length; i++)
            {
                //                   the amount operations
                //                             |               The size of the amount operations per range
                //                             |      |
                int end = (Ranges[i].Level - previousLevel) * Ranges[i].Multiplier + start;         // The max value of this range
                if (value <= end)
                {
                    // Gives the position inside the current step, using the same shift by one as
                    // GetLevel. With the defaults, 75 gives 24.
                    return (value - start) % Ranges[i].Multiplier;
                }

                // Goto next range
                start = end;
                previousLevel = Ranges[i].Level;
            }
            return (value - start) % Ranges[Ranges.Length - 1].Multiplier;
        }

        public int GetMultiplierByValue( int value  )
        {
            int start = StartValue;
            int previousLevel = 0;

            for (int i = 0; i < Ranges.Length; i++)
            {
                //                   the amount operations
                //                             |               The size of the amount operations per range
                //                             |      |
                int end = (Ranges[i].Level - previousLevel) * Ranges[i].Multiplier + start;         // The max value of this range
                // There is no shift by one here, so a value equal to a range's end still reports
                // that range: 9950 gives 50 and 9951 gives 500.
                if ( value <= end )
                {
                    return Ranges[i].Multiplier;
                }

                // Goto next range
                start = end;
                previousLevel = Ranges[i].Level;
            }
            return Ranges[Ranges.Length - 1].Multiplier;
        }

        /// <summary>
        /// Returns the lerped multiplier toward the next level based on the specified value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetLerpedMultiplierByValue( int value )
        {
            //                  | - this is for rounding the float value
            //                  v
            return Mathf.FloorToInt(GetLerpedMultiplierFByValue(value));
        }

        /// <summary>
        /// Returns the lerped multiplier toward the next level based on the specified value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public float GetLerpedMultiplierFByValue(int value)
        {
            int start = StartValue;
            int previousLevel = 0;
            int previousMultiplier = 0;

            for (int i = 0; i < Ranges.Length; i++)
            {
                // Calculate the current range size (note: its exclusively but its fine because we dont cover this range)
                int rangeSize = (Ranges[i].Level - previousLevel) * Ranges[i].Multiplier;

                //                   the amount operations
                //                             |               The size of the amount operations per range
                //                             |      |
                int end = rangeSize + start;         // The max value of this range
                if (value <= end)
                {
                    // lerped between the current and future levels
                    return Mathf.Max(1, previousMultiplier + (float)(value - start) / rangeSize * (Ranges[i].Multiplier - previousMultiplier));
                }

                // Goto next range
                start = end;
                previousLevel = Ranges[i].Level;
                previousMultiplier = Ranges[i].Multiplier;
            }
            return Ranges[Ranges.Length - 1].Multiplier;
        }

        public int GetLevel(int value)
        {
            value = Mathf.Max(0, value - 1);
            int start = StartValue;
            int previousLevel = 0;
            
            for (int i = 0; i < Ranges.Length; i++)
            {
                int amountOperations = (Ranges[i].Level - previousLevel) * Ranges[i].Multiplier;
                int end = amountOperations + start;
                if (value <= end)
                {
                    // With the shift by one, this returns the lowest level whose Evaluate total
                    // reaches value. With the defaults and StartValue 0, 50 gives level 1 and 51
                    // gives level 2, since Evaluate(2) is 100.
                    return previousLevel + ((value - start) / Ranges[i].Multiplier + 1);
                }
                start = end;
                previousLevel = Ranges[i].Level;
            }
            return previousLevel + ((value - start) / Ranges[Ranges.Length - 1].Multiplier);
        }


        public int GetMultiplierByLevel( int level )
        {
            for( int i = 0; i < Ranges.Length; i++)
            {
                // Returns the first range whose Level reaches level. Past the last range, its
                // multiplier is reused.
                if (level <= Ranges[i].Level )
                    return Ranges[i].Multiplier;
            }
            return Ranges[Ranges.Length - 1].Multiplier;
        }


        /// <summary>
        /// Returns the lerped multiplier toward the next level based on the specified level.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public int GetLerpedMultiplierByLevel(int level)
        {
            //                  | - this is for rounding the float value
            //                  v
            return Mathf.FloorToInt(GetLerpedMultiplierFByLevel(level));
        }

        /// <summary>
        /// Returns the lerped multiplier toward the next level based on the specified level.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public float GetLerpedMultiplierFByLevel(int level)
        {
            int previousLevel = 0;
            int previousMultiplier = 0;

            for (int i = 0; i < Ranges.Length; i++)
            {
                if (level <= Ranges[i].Level)
                    return Mathf.Max(1, previousMultiplier + (float)(level - previousLevel) / (Ranges[i].Level - previousLevel) * (Ranges[i].Multiplier - previousMultiplier));
                
                // Goto next range
                previousLevel = Ranges[i].Level;
                previousMultiplier = Ranges[i].Multiplier;
            }
            return Ranges[Ranges.Length - 1].Multiplier;
        }

        /// <summary>
        /// Returns the value.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public int Evaluate(int level)
        {
            // Levels below 1 give 0, not StartValue. Level 1 already includes one step.
            if (level < 1)
                return 0;
            int start = StartValue;
            int previousLevel = 0;

            for (int i = 0; i < Ranges.Length; i++)
            {
                if (level <= Ranges[i].Level)
                {
                    // The total is every earlier range's full span plus this range's share. With
                    // the defaults and StartValue 0, level 199 gives 9950 and level 200 gives
                    // 10450.
                    return start + (level - previousLevel) * Ranges[i].Multiplier ;
                }
                start += (Ranges[i].Level - previousLevel) * Ranges[i].Multiplier ;
                previousLevel = Ranges[i].Level;
            }
            // Past the last Level, the total keeps growing by the last Multiplier.
            return start + (level - previousLevel) * Ranges[Ranges.Length - 1].Multiplier;
        }
    }
}

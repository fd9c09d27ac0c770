using System.Collections.Generic;

namespace Skill.Framework.GUI
{
    /// <summary>
    /// Rows and columns of a frame. Pixel sizes are taken first; star sizes share what is left.
    /// </summary>
    public class Grid
    {
        public GridDefinitionCollection RowDefinitions { get; private set; }
        public GridDefinitionCollection ColumnDefinitions { get; private set; }

        public Grid()
        {
            RowDefinitions = new GridDefinitionCollection();
            ColumnDefinitions = new GridDefinitionCollection();
        }
    }

    /// <summary>
    /// Size of one row or column.
    /// </summary>
    public struct GridDefinition
    {
        public float Value;
        public GridUnitType Type;
    }

    /// <summary>
    /// Row or column sizes of a grid.
    /// </summary>
    public class GridDefinitionCollection : List<GridDefinition>
    {
        public void Add(float value, GridUnitType type)
        {
            Add(new GridDefinition { Value = value, Type = type });
        }

        /// <summary>
        /// Start and size of each entry over a length. With no entry, one entry fills it.
        /// </summary>
        public void Layout(float length, out float[] starts, out float[] sizes)
        {
            int count = System.Math.Max(1, Count);
            starts = new float[count];
            sizes = new float[count];
            if (Count == 0)
            {
                sizes[0] = length;
                return;
            }
            float pixels = 0, stars = 0;
            foreach (var d in this)
            {
                if (d.Type == GridUnitType.Pixel) pixels += d.Value;
                else stars += d.Value;
            }
            float perStar = stars > 0 ? System.Math.Max(0, length - pixels) / stars : 0;
            float position = 0;
            for (int i = 0; i < Count; i++)
            {
                starts[i] = position;
                sizes[i] = this[i].Type == GridUnitType.Pixel ? this[i].Value : this[i].Value * perStar;
                position += sizes[i];
            }
        }
    }
}

/*
 * Sizes grid cells so that Rows rows exactly fill the grid's height, and derives the cell width
 * from that height by WidthRatio, during the layout system's horizontal pass.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework.UI
{
    [RequireComponent(typeof(GridLayoutGroup))]
    public class FixedGridLayoutRow : MonoBehaviour, ILayoutController
    {
        private GridLayoutGroup _Grid;
        public int Rows = 4;
        public float WidthRatio = 1f;

        void OnValidate()
        {
            // Clamping edited values to at least 1 keeps the division by Rows from dividing by
            // zero.
            Rows = Mathf.Max(1, Rows);
        }

        void Awake()
        {
            _Grid = GetComponent<GridLayoutGroup>();
        }

        public void SetLayoutHorizontal()
        {
            if (_Grid == null)
            {
                _Grid = GetComponent<GridLayoutGroup>();
            }

            float height = _Grid.GetComponent<RectTransform>().rect.height;
            height -= _Grid.padding.vertical;
            height -= Mathf.Max(0, Rows - 1) * _Grid.spacing.y;
            // Example: with height 500, vertical padding 20, spacing 10 and 4 rows, (500 - 20 -
            // 30) / 4 = 112.5.
            height /= Rows;

            float width = height * WidthRatio;

            _Grid.cellSize = new Vector2(width, height);
        }

        public void SetLayoutVertical()
        {
        }
    }
} 

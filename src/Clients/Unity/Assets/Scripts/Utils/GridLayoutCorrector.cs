/*
 * Each frame, resizes the sibling GridLayoutGroup's cells to squares of (rect height minus one
 * vertical spacing) / Rows. It skips the change unless it exceeds about 1% of the current cell
 * height, and it skips non-positive sizes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Unity.Utils
{
    public class GridLayoutCorrector : MonoBehaviour
    {
        public int Rows = 2;

        private void Update()
        {
            var r = GetComponent<RectTransform>();
            var g = GetComponent<GridLayoutGroup>();
            var s = (r.rect.size.y - g.spacing.y)/Rows;
            if (s > 0)
            {
                if (g.cellSize.y/Mathf.Abs(g.cellSize.y - s) < 100)
                {
                    g.cellSize = new Vector2(s, s);
                }
            }
        }
    }
}

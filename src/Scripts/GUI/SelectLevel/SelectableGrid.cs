/*
 * Lays out the child transforms of this object in a grid of cellWidth by cellHeight cells,
 * wrapping after maxPerLine items, with one selected child scaled up and the others pushed aside
 * to make room. SetSelected rescales the old and new selection and then calls Reposition.
 * Reposition finds the selected item's cell with GetSelectedItemPos, then moves each laid-out
 * child to the position from GetPos, either at once or by tween. With ExecuteInEditMode, setting
 * repositionNow in the inspector also relays out the grid in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityClient.GUI_Scripts.SelectLevel {
    [ExecuteInEditMode]
    internal class SelectableGrid : MonoBehaviour {
        [SerializeField]
        private int maxPerLine;

        [SerializeField]
        private float cellWidth = 200f;

        [SerializeField]
        private float cellHeight = 200f;

        [SerializeField]
        private Vector2 unselectedTransSizeCoef = Vector2.one;

        [SerializeField]
        private Vector2 selectedTransSizeCoef = Vector2.one;

        [SerializeField]
        private float durationResizing = 2f;

        [SerializeField]
        private bool hideInactive = true;

        [SerializeField]
        private bool repositionNow;

        [SerializeField]
        private bool sorted;

        /// <summary>
        /// Set in Start; Reposition calls made before it only set repositionNow, which Update
        /// handles later.
        /// </summary>
        private bool mStarted;

        private Transform selectedTransform;

        private void Start() {
            mStarted = true;
            Reposition();
        }

        private void Update() {
            if (repositionNow) {
                repositionNow = false;
                Reposition();
            }
        }

        public static int SortByName(Transform a, Transform b) {
            return string.Compare(a.name, b.name);
        }

        /// <summary>
        /// Walks the children in the same order and with the same inactive filter as Reposition, so
        /// the cell it counts matches where the item will be placed. The match is tested before the
        /// filter, so a hidden selected item gets the cell of the next visible one. If nothing is
        /// selected, or the selection is not found, it returns int.MaxValue for both, which puts
        /// every cell before the selection in GetPos.
        /// </summary>
        private void GetSelectedItemPos(out int x, out int y) {
            if (selectedTransform) {
                x = 0;
                y = 0;
                var items = new List<Transform>();
                for (int i = 0; i < transform.childCount; i++) {
                    if (transform.GetChild(i))
                        items.Add(transform.GetChild(i));
                }
                if (sorted)
                    items.Sort(SortByName);
                for (int i = 0; i < items.Count; i++) {
                    var tr = items[i];
                    if (tr == selectedTransform) {
                        return;
                    }
                    if (!tr)
                        continue;
                    bool itemNoActive = !NGUITools.GetActive(tr.gameObject);
                    if (hideInactive && itemNoActive) {
                        continue;
                    }

                    // A maxPerLine of zero or less never wraps, so every item stays in row 0.
                    if (++x >= maxPerLine && maxPerLine > 0) {
                        x = 0;
                        ++y;
                    }
                }
                // A stale selection is dropped, so later calls treat the grid as unselected.
                Debug.LogError("not found selected item");
                selectedTransform = null;
                x = int.MaxValue;
                y = int.MaxValue;
            }
            else {
                x = int.MaxValue;
                y = int.MaxValue;
            }
        }

        /// <summary>
        /// Cells before the selected one keep their plain position, the selected cell is moved by
        /// half its extra size and later cells by all of it. Example: cellWidth 200, coefficient
        /// 1.5, selected x 1 gives x0 at 0, x1 at 200*(1+0.25)=250 and x2 at 200*(2+0.5)=500. Rows
        /// follow the same rule on y.
        /// </summary>
        private Vector3 GetPos(int x, int y, int selectedItemX, int selectedItemY, float z) {
            float posX;
            if (x < selectedItemX) {
                posX = cellWidth * x;
            }
            else if (x == selectedItemX) {
                posX = cellWidth * (x + (selectedTransSizeCoef.x - 1) / 2);
            }
            else {
                posX = cellWidth * (x + selectedTransSizeCoef.x - 1);
            }

            float posY;
            if (y < selectedItemY) {
                posY = cellHeight * y;
            }
            else if (y == selectedItemY) {
                posY = cellHeight * (y + (selectedTransSizeCoef.y - 1) / 2);
            }
            else {
                posY = cellHeight * (y + selectedTransSizeCoef.y - 1);
            }

            return new Vector3(posX, posY, z);
        }

        private void SetScale(Transform trans, Vector2 scale) {
            SetScale(trans, new Vector3(scale.x, scale.y, 1));
        }

        /// <summary>
        /// A durationResizing of zero or less applies the scale at once; otherwise an NGUI
        /// TweenScale runs over that many seconds. Null transforms are ignored.
        /// </summary>
        private void SetScale(Transform trans, Vector3 scale) {
            if (trans) {
                if (durationResizing <= 0f) {
                    trans.localScale = scale;
                }
                else {
                    TweenScale.Begin(trans.gameObject, durationResizing, scale);
                }
            }
        }

        private void SetPos(Transform trans, Vector3 pos) {
            if (trans) {
                if (durationResizing <= 0f) {
                    trans.localPosition = pos;
                }
                else {
                    TweenPosition.Begin(trans.gameObject, durationResizing, pos);
                }
            }
        }

        private void MoveSelectedItemIntoBounds() {
        }

        /// <summary>
        /// Children keep their own z as depth. The enclosing UIPanel is refreshed afterwards so it
        /// picks up the new positions.
        /// </summary>
        public void Reposition() {
            if (!mStarted) {
                repositionNow = true;
                return;
            }

            Transform myTrans = transform;

            int x = 0;
            int y = 0;

            int selectedItemX;
            int selectedItemY;
            GetSelectedItemPos(out selectedItemX, out selectedItemY);

            if (sorted) {
                var list = new List<Transform>();
                for (int i = 0; i < myTrans.childCount; i++) {
                    Transform t = myTrans.GetChild(i);
                    if (!t)
                        continue;
                    bool itemNoActive = !NGUITools.GetActive(t.gameObject);
                    if (hideInactive && itemNoActive) {
                        continue;
                    }
                    list.Add(t);
                }

                // Sort the list using the desired sorting logic
                list.Sort(SortByName);
                for (int i = 0, listCount = list.Count; i < listCount; i++) {
                    Transform t = list[i];
                    bool itemNoActive = !NGUITools.GetActive(t.gameObject);
                    if (hideInactive && itemNoActive)
                        continue;
                    float depth = t.localPosition.z;
                    SetPos(t, GetPos(x, y, selectedItemX, selectedItemY, depth));

                    if (++x >= maxPerLine && maxPerLine > 0) {
                        x = 0;
                        ++y;
                    }
                }
            }
            else {
                for (int i = 0; i < myTrans.childCount; i++) {
                    Transform t = myTrans.GetChild(i);
                    bool itemNoActive = !NGUITools.GetActive(t.gameObject);
                    if (hideInactive && itemNoActive)
                        continue;
                    float depth = t.localPosition.z;
                    SetPos(t, GetPos(x, y, selectedItemX, selectedItemY, depth));

                    if (++x >= maxPerLine && maxPerLine > 0) {
                        x = 0;
                        ++y;
                    }
                }
            }

            UIPanel Panel = NGUITools.FindInParents<UIPanel>(gameObject);
            if (Panel != null) {
                Panel.Refresh();
            }
        }

        // Specify the new selected transform and reposition
        public bool SetSelected(Transform trans) {
            // The previous selection is shrunk back first; on the first call it is null, and
            // SetScale ignores null. A transform outside this grid changes nothing and returns
            // false.
            if (trans.IsChildOf(transform)) {
                SetScale(selectedTransform, unselectedTransSizeCoef);
                selectedTransform = trans;
                SetScale(selectedTransform, selectedTransSizeCoef);
                Reposition();
                return true;
            }
            return false;
        }
    }
}

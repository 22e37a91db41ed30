/*
 * Hosts the ship tree screen, which holds the tree nodes and the single tooltip they share. Each
 * time the panel is enabled, it springs the scrolling ship area back to a start height and asks
 * every node to refresh. It also reports the open to StatManager and rechecks the top panel;
 * disabling reports the close and rechecks again. The nested TooltipObjs holds the tooltip's
 * objects and anchor settings and attaches it to a given sprite on its top or left side.
 */
using System;
using TMPro;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Animation;

namespace UnityClient.GUI_Scripts.Garage {

    using UnityClient.Managers;
    using UnityEngine;

    public class ShipTreePanel : MonoBehaviour {
        /// <summary>
        /// Spring strength used for the scroll reset when the panel opens.
        /// </summary>
        private const float startSpringStrength = 5f;

        [SerializeField] private ShipTreeElement[] ships;
        [SerializeField] private UISprite[] shipSubstrates;
        [SerializeField] private TooltipObjs _tooltip;

        [SerializeField] private ActionButton backButton;

        [SerializeField] private Transform shipsPanel;
        /// <summary>
        /// Local Y the ship area springs to on each enable; x and z keep their current values.
        /// </summary>
        [SerializeField] private float startYPos;

        public TooltipObjs tooltip {
            get { return _tooltip; }
        }


        /// <summary>
        /// The tooltip starts hidden, and the back button is hidden when one is assigned.
        /// </summary>
        private void Awake() {
            SetBackButton();
            tooltip.Disable();
        }

        /// <summary>
        /// Runs on every open, so the nodes reflect purchases and upgrades made while the tree was
        /// closed.
        /// </summary>
        private void OnEnable() {
            Vector3 startPos = new Vector3(shipsPanel.localPosition.x, startYPos, shipsPanel.localPosition.z);
            SpringPanel.Begin(shipsPanel.gameObject, startPos, startSpringStrength);
            UpdatePanel();
            StatManager.OnOpenPanel(StatManager.PanelType.ShipsTree);
            Share.GarageScene.Gui.TopPanel.CheckState();
        }

        private void OnDisable() {
            StatManager.OnClosePanel(StatManager.PanelType.ShipsTree);
            Share.GarageScene.Gui.TopPanel.CheckState();
        }

        /// <summary>
        /// The (bool) cast is Unity's existence check, so an unassigned or destroyed button is
        /// skipped.
        /// </summary>
        private void SetBackButton() {
            if((bool)backButton) {
                GUIUtils.SetActive(false, backButton);
            }
        }

        public void UpdatePanel() {
            foreach(ShipTreeElement element in ships) {
                element.UpdateElement();
            }
        }

        /// <summary>
        /// Serializable so its fields are filled in the inspector as part of the panel; it is a
        /// plain class, not a component.
        /// </summary>
        [Serializable]
        public class TooltipObjs {
            [SerializeField] private GameObject root;
            [SerializeField]
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2235:MarkAllNonSerializableFields")]
            private GameObject bottomPointerObj;
            [SerializeField] private GameObject rightPointerObj;

            [SerializeField] private TextMeshPro _shipNameLabel;
            [SerializeField] private TextMeshPro _shipTypeLabel;
            [SerializeField] private TextMeshPro _paramsLabel;

            [SerializeField] private Vector2 topSideRelativeOffset;
            [SerializeField] private Vector2 topSideOffset;

            [SerializeField] private Vector2 leftSideRelativeOffset;
            [SerializeField] private Vector2 leftSideOffset;
            [SerializeField] private Vector4 _topSideAnchorAbsoluteParams;
            [SerializeField] private Vector4 _topSideAnchorRelativeParams;
            [SerializeField] private Vector4 _leftSideAnchorAbsoluteParams;
            [SerializeField] private Vector4 _leftSideAnchorRelativeParams;

            /// <summary>
            /// In Enable, Top shows the bottom pointer and Left shows the right pointer.
            /// </summary>
            public enum TooltipSide {
                Top, Left
            }

            private void Reposition(params UIAnchor[] anchors) {
                
            }

            /// <summary>
            /// Collects the UIAnchor of each of the three labels and passes them to the params
            /// overload.
            /// </summary>
            private void Reposition() {
                Reposition(
                    _shipNameLabel.GetComponent<UIAnchor>(), 
                    _shipTypeLabel.GetComponent<UIAnchor>(), 
                    _paramsLabel.GetComponent<UIAnchor>());
            }

            /// <summary>
            /// Order matters: the root is activated and anchored to the sprite first, then the
            /// texts are written, then the labels are repositioned and the parent panel refreshed.
            /// A root without a UIWidget is logged and left unanchored, but its texts are still
            /// written.
            /// </summary>
            public void Enable(UISprite shipSubstrate, string shipType, string shipName, string shipParams, TooltipSide side) {
                GUIUtils.SetActive(true, root);
                GUIUtils.SetActive(side == TooltipSide.Left, rightPointerObj);
                GUIUtils.SetActive(side == TooltipSide.Top, bottomPointerObj);
                UIWidget widget = root.GetComponent<UIWidget>();
                if((bool)widget) {
                    widget.SetAnchorsTarget(shipSubstrate.transform);
                    if(side == TooltipSide.Left) {
                        widget.ResetAnchor(_leftSideAnchorAbsoluteParams, _leftSideAnchorRelativeParams);
                    } else if(side == TooltipSide.Top) {
                        widget.ResetAnchor(_topSideAnchorAbsoluteParams, _topSideAnchorRelativeParams);
                    } else {
                        Debug.LogError("unexpected side: " + side);
                    }
                    // After the anchor parameters change, the anchors are reset and updated so the
                    // position is recomputed against the new target at once.
                    widget.ResetAndUpdateAnchors();
                } else {
                    Debug.LogError("not found tooltip widget controller");
                }

                _shipNameLabel.text = shipName;
                _shipTypeLabel.text = shipType;
                _paramsLabel.text = shipParams;

                Reposition();

                root.GetComponentInParent<UIPanel>().Refresh();
            }

            /// <summary>
            /// Logs instead of throwing when root is missing, since Awake calls this at startup.
            /// </summary>
            public void Disable() {
                if((bool)root) {
                    NGUITools.SetActive(root, false);
                } else {
                    Debug.LogError("root for tooltip is doesn't set");
                }
            }
        }

    }
}

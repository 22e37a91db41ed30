/*
 * Highlights a UI area with four hard border sprites and one soft sprite. BacklightWidget anchors
 * the hard sprites' inner edges and the soft sprite to a widget, and the hard sprites' outer edges
 * to the GUI root. BacklightAll anchors the inner edges to _backlightTarget and hides the soft
 * sprite. Both finish with UpdateAnchors so the new anchors apply. The soft sprite's collider is
 * switched by FollowUserClick and lets IsPressedIn and IsPressedOut tell whether a press landed on
 * the highlighted zone.
 */
using UnityClient.GUI_Scripts.BackLight;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class RectInterfaceBacklighter : MonoBehaviour
    {
        private const float PREFER_SOFT_BORDERS_SIZE = 50f;

        public Vector2 bottomLeft;
        public Vector2 upperRight;

        [SerializeField]
        private Transform _backlightTarget;
        [SerializeField]
        private UISprite _upRight;
        [SerializeField]
        private UISprite _leftUp;
        [SerializeField]
        private UISprite _bottomLeft;
        [SerializeField]
        private UISprite _rightBottom;
        [SerializeField]
        private UISprite _softBacklighter;
        [SerializeField]
        private int _softBacklighterSize = 10;

        private Transform _guiRoot;

        void Awake()
        {
            FollowUserClick(false);
            // Cached once here and used as the target for the outer edges of the hard sprites.
            _guiRoot = transform.root;
        }

        /// <summary>
        /// Stores the rect in the public fields and refreshes the UIPanel on this object.
        /// DisableSoftBorders passes all zeros.
        /// </summary>
        private void SetBacklightRect(float minX, float maxX, float minY, float maxY)
        {
            bottomLeft = new Vector2(minX, minY);
            upperRight = new Vector2(maxX, maxY);
            
            GetComponent<UIPanel>().Refresh();
        }

        /// <summary>
        /// Sets the same target and offset on each given anchor. The offset is cast to int,
        /// truncating toward zero, so 12.7 becomes 12 and -12.7 becomes -12.
        /// </summary>
        private void ResetAnchorsTarget(Transform target, float offset, params UIRect.AnchorPoint[] anchors)
        {
            foreach (var anchor in anchors)
            {
                anchor.target = target;
                anchor.absolute = (int)offset;
            }
        }

        private void SetActiveHardBacklighters(bool state)
        {
            GUIUtils.SetActive(state, _upRight, _rightBottom, _bottomLeft, _leftUp);
        }

        /// <summary>
        /// Runs last in both BacklightWidget and BacklightAll so the changed anchor targets and
        /// offsets take effect.
        /// </summary>
        private void UpdateAnchors()
        {
            _upRight.ResetAndUpdateAnchors();
            _rightBottom.ResetAndUpdateAnchors();
            _bottomLeft.ResetAndUpdateAnchors();
            _leftUp.ResetAndUpdateAnchors();
            _softBacklighter.ResetAndUpdateAnchors();
        }

        public void SetBackLight(float zPos)
        {
            DisableSoftBorders();
        }

        public void DisableSoftBorders()
        {
            SetBacklightRect(0, 0, 0, 0);
        }
        
        public void BacklightWidget(UIWidget widget, float rightOffset, float topOffset, float leftOffset, float bottomOffset)
        {
            // Each offset is reduced by _softBacklighterSize. With the default 10 and a zero
            // offset, the soft sprite's anchors become (-10, -10, 10, 10), a 10-unit margin beyond
            // each widget edge.
            rightOffset -= _softBacklighterSize;
            topOffset -= _softBacklighterSize;
            leftOffset -= _softBacklighterSize;
            bottomOffset -= _softBacklighterSize;
            
            SetActiveHardBacklighters(true);
            ResetAnchorsTarget(widget.transform, leftOffset, _upRight.leftAnchor, _leftUp.rightAnchor);
            ResetAnchorsTarget(widget.transform, -bottomOffset, _upRight.bottomAnchor, _rightBottom.topAnchor);
            ResetAnchorsTarget(widget.transform, topOffset, _bottomLeft.topAnchor, _leftUp.bottomAnchor);
            ResetAnchorsTarget(widget.transform, -rightOffset, _bottomLeft.rightAnchor, _rightBottom.leftAnchor);
            ResetAnchorsTarget(_guiRoot, 0, _upRight.rightAnchor, _upRight.topAnchor,
                _leftUp.leftAnchor, _leftUp.topAnchor, 
                _bottomLeft.bottomAnchor, _bottomLeft.leftAnchor, 
                _rightBottom.rightAnchor, _rightBottom.bottomAnchor);
            
            GUIUtils.SetActive(true, _softBacklighter);
            _softBacklighter.SetAnchor(widget.gameObject, (int)leftOffset, (int)bottomOffset, -(int)rightOffset, -(int)topOffset);

            UpdateAnchors();
        }

        /// <summary>
        /// Uses one offset for all four sides.
        /// </summary>
        public void BacklightWidget(UIWidget widget, float backlightWidgetOffset)
        {
            BacklightWidget(widget, backlightWidgetOffset, backlightWidgetOffset, backlightWidgetOffset, backlightWidgetOffset);
        }

        /// <summary>
        /// With a zero offset, every side ends up at -_softBacklighterSize after the subtraction.
        /// </summary>
        public void BacklightWidget(UIWidget widget)
        {
            BacklightWidget(widget, 0);
        }

        public void BacklightAll()
        {
            SetActiveHardBacklighters(true);
            GUIUtils.SetActive(false, _softBacklighter);

            ResetAnchorsTarget(_backlightTarget, 0, _upRight.leftAnchor, _upRight.bottomAnchor,
                _rightBottom.leftAnchor, _rightBottom.topAnchor, 
                _bottomLeft.topAnchor, _bottomLeft.rightAnchor, 
                _leftUp.rightAnchor, _leftUp.bottomAnchor);
            ResetAnchorsTarget(_guiRoot, 0, _upRight.rightAnchor, _upRight.topAnchor,
                _rightBottom.bottomAnchor, _rightBottom.rightAnchor, 
                _bottomLeft.leftAnchor, _bottomLeft.bottomAnchor,
                _leftUp.topAnchor, _leftUp.leftAnchor);

            UpdateAnchors();
        }

        public void FollowUserClick(bool value)
        {
            // When enabled, the soft sprite's collider can be hit, which
            // IsMouseOverBacklightedZone relies on. Awake turns it off.
            if (_softBacklighter)
                _softBacklighter.GetComponent<BoxCollider>().enabled = value;
        }

        private bool IsMouseOverBacklightedZone()
        {
            return UICamera.lastHit.collider.transform == _softBacklighter.transform;
        }

        public bool IsPressedIn()
        {
            // True while the left button is held, or on the frame it is released, with the last
            // UICamera hit on the soft sprite. IsPressedOut is the same check with the hit
            // elsewhere.
            return (UnityEngine.Input.GetMouseButtonUp(0) || UnityEngine.Input.GetMouseButton(0)) && IsMouseOverBacklightedZone();
        }

        public bool IsPressedOut()
        {
            return (UnityEngine.Input.GetMouseButtonUp(0) || UnityEngine.Input.GetMouseButton(0)) && !IsMouseOverBacklightedZone();
        }
    }
}

/*
 * Anchors this NGUI rect on Start to a root transform and applies per-side offsets. The root is
 * the game scene's GUI (or the garage scene's when no game scene exists) or the game scene's radar
 * icons; the settings are the mobile set when OverrideForMobile is on and DevelopManager.IsMobile
 * is true, and the default set otherwise. SetDefaultAnchor and SetMobileAnchor apply one set
 * directly and are named by the InspectorButton fields.
 */
using System;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    [RequireComponent(typeof(UIRect))]
    internal class AnchorSetter : MonoBehaviour
    {
        [SerializeField]
        private AnchorRoot _root;

        [SerializeField]
        private AnchorSettings _defaultSettings;

        [SerializeField]
        private bool _overrideForMobile;

        [SerializeField, HidableField("OverrideForMobile", false)]
        private AnchorSettings _mobileSettings;

        [InspectorButton("SetDefaultAnchor"), SerializeField]
        private bool _setStandaloneAnchor;

        [SerializeField, InspectorButton("SetMobileAnchor")]
        private bool _setMobileAnchor;

        private UIRect _rect;

        private UIRect Rect
        {
            // The UIRect is fetched on first use and cached.
            get { return _rect ?? (_rect = GetComponent<UIRect>()); }
        }

        public bool OverrideForMobile { get { return _overrideForMobile; } }

        private AnchorSettings Settings
        {
            get { return OverrideForMobile && DevelopManager.IsMobile ? _mobileSettings : _defaultSettings; }
        }

        public enum AnchorRoot
        {
            Unknown,
            GuiRoot,
            Radar
        }

        /// <summary>
        /// One edge's offset: a relative position from 0 to 1 along the target plus an absolute
        /// offset in whole units.
        /// </summary>
        [Serializable]
        private class AnchorSide
        {
            [SerializeField, Range(0, 1)]
            private float _relativeOffset;

            [SerializeField]
            private int _absoluteOffset;

            public float Rel
            {
                get { return _relativeOffset; }
            }

            public int Abs
            {
                get { return _absoluteOffset; }
            }
        }

        [Serializable]
        private class AnchorSettings
        {
            [SerializeField]
            private AnchorSide _left;

            [SerializeField]
            private AnchorSide _right;

            [SerializeField]
            private AnchorSide _bottom;

            [SerializeField]
            private AnchorSide _top;

            /// <summary>
            /// Passes left, right, bottom and top pairs, absolute before relative, to
            /// GUIUtils.ResetAnchor.
            /// </summary>
            public void SetRect(UIRect rect)
            {
                GUIUtils.ResetAnchor(rect,
                    _left.Abs, _left.Rel,
                    _right.Abs, _right.Rel,
                    _bottom.Abs, _bottom.Rel,
                    _top.Abs, _top.Rel);
            }
        }

        private static UnityClient.Managers.GameSceneManager GameScene
        {
            get { return Share.GameScene; }
        }

        private static UnityClient.Managers.GarageSceneManager GarageScene
        {
            get { return Share.GarageScene; }
        }

        private void Start()
        {
            SetAnchor(Settings);
        }

        private Transform GetRootTransform(AnchorRoot root)
        {
            switch (root)
            {
                case AnchorRoot.GuiRoot:
                    // A game scene takes precedence over a garage scene; with neither, the target
                    // is null.
                    if (GameScene != null)
                        return GameScene.Gui.transform;
                    if (GarageScene != null)
                        return GarageScene.Gui.transform;
                    return null;

                case AnchorRoot.Radar:
                    // The radar root comes only from the game scene, so without one the target is
                    // null.
                    return GameScene != null ? GameScene.Gui.RadarIconsManager.transform : null;
                default:
                    // Unknown, or any other value, logs an error and gives a null target.
                    this.LogError("unexpected root type {0}", root);
                    return null;
            }
        }

        private void SetAnchor(AnchorSettings settings)
        {
            // The anchor target is set before the offsets are applied.
            GUIUtils.SetAnchorsTarget(Rect, GetRootTransform(_root));
            settings.SetRect(Rect);
        }

        public void SetDefaultAnchor()
        {
            SetAnchor(_defaultSettings);
        }

        public void SetMobileAnchor()
        {
            // Without the mobile override this applies the default settings, the same as
            // SetDefaultAnchor.
            SetAnchor(OverrideForMobile ? _mobileSettings : _defaultSettings);
        }
    }
}

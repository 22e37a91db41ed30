/*
 * Drives the settings dialog for sound, music, camera mode and HD graphics. Awake binds OK to
 * Close and lays the panel out for mobile or standalone. Each OnEnable reloads the sliders and
 * toggles from Share.Sound and ArenaSettings and rebinds the toggles, so every time the panel
 * opens it shows the current values. Slider changes are written back through SetSoundValue and
 * SetMusicValue.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Localization;

namespace UnityClient.GUI_Scripts {
    internal class SettingsPanel : MonoBehaviour {
        [SerializeField]
        private UISprite _border;

        [SerializeField]
        private SliderController musicSlider;

        [SerializeField]
        private SliderController soundSlider;

        [SerializeField]
        private Transform _cameraComponentRoot;

        [SerializeField]
        private ToggleController cameraToggle;

        [SerializeField]
        private Transform _hdGraphicsComponentRoot;

        [SerializeField]
        private ToggleController hdGraphicToggle;

        [SerializeField]
        private UIButton _okButton;

        [SerializeField]
        private GameObject leaveButtonObj;

        [InspectorButton("SetMobile")]
        [SerializeField]
        private bool _setMobile;

        [InspectorButton("SetStandalone")]
        [SerializeField]
        private bool _setStandalone;


        private void Awake() {
            GUIUtils.SetOnClickAction(_okButton, Close);

            if (DevelopManager.IsMobile) {
                SetMobile();
            }
            else {
                SetStandalone();
            }
        }

        private void OnEnable() {
            if (CursorManager.Instance) {
                CursorManager.Instance.CheckCursorState();
            }
            SetComponents();
        }

        /// <summary>
        /// Calls ResetAndUpdateAnchors on every UIWidget under the panel so that anchored widgets
        /// follow the moved rows. The parameterless GetComponentsInChildren skips inactive objects,
        /// so hidden rows are not updated.
        /// </summary>
        private void UpdateAnchors() {
            UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
            foreach (var loopWidget in widgets) {
                loopWidget.ResetAndUpdateAnchors();
            }
        }

        /// <summary>
        /// Compared with the standalone layout, the camera row is hidden, the border is 50 units
        /// shorter, the sliders sit 25 lower and the HD row and buttons sit 25 higher.
        /// </summary>
        private void SetMobile() {
            _border.height = 286;

            soundSlider.Root.SetLocalY(-55f);
            musicSlider.Root.SetLocalY(-105f);

            _cameraComponentRoot.gameObject.SetActive(false);
            _hdGraphicsComponentRoot.SetLocalY(-155f);

            _okButton.transform.SetLocalY(-215f);
            leaveButtonObj.transform.SetLocalY(-215f);

            UpdateAnchors();
        }

        private void SetStandalone() {
            _border.height = 336;

            soundSlider.Root.SetLocalY(-30f);
            musicSlider.Root.SetLocalY(-80f);

            _cameraComponentRoot.gameObject.SetActive(true);
            _hdGraphicsComponentRoot.SetLocalY(-180f);

            _okButton.transform.SetLocalY(-240f);
            leaveButtonObj.transform.SetLocalY(-240f);

            UpdateAnchors();
        }

        /// <summary>
        /// The camera toggle is read and bound only off mobile, matching its hidden row there.
        /// Without a GameManager neither toggle is bound and an error names the active scene.
        /// </summary>
        private void SetComponents() {
            soundSlider.SetValue(Share.Sound.SoundValue);
            musicSlider.SetValue(Share.Sound.MusicValue);

            if (GameManager.Instance != null) {
                if (!DevelopManager.IsMobile) {
                    cameraToggle.SetState(ArenaSettings.CameraMode == CameraMode.Tactic);
                    cameraToggle.OnChange = ArenaSettings.SetCameraMode;
                }

                hdGraphicToggle.SetState(ArenaSettings.GraphicsMode == GraphicsMode.Hd);
                hdGraphicToggle.OnChange = ArenaSettings.SetGraphicsHd;
            }
            else {
                Debug.LogError("game manager doesn't set, Scene " + SceneManager.GetActiveScene().name);
            }
            // Leave is shown outside the garage, and inside the tutorial only in test builds.
            GUIUtils.SetActive(Share.CurrentScene != GameScene.Garage && (!Share.IsTutorial() || DevelopManager.TestBuild), leaveButtonObj);
        }

        public void Open() {
            GUIUtils.SetActive(true, this);
        }

        /// <summary>
        /// The cursor state is rechecked after hiding, as OnEnable does after showing.
        /// </summary>
        public void Close() {
            GUIUtils.SetActive(false, this);
            if (CursorManager.Instance) {
                CursorManager.Instance.CheckCursorState();
            }
        }

        public void SetSoundValue() {
            Share.Sound.SetSoundValue(soundSlider.Slider.value);
        }

        public void SetMusicValue() {
            Share.Sound.SetMusicValue(musicSlider.Slider.value);
        }

        /// <summary>
        /// Groups a slider with the root transform that SetMobile and SetStandalone move.
        /// </summary>
        [Serializable]
        private class SliderController {
            [SerializeField]
            private Transform _root;

            [SerializeField]
            private UISprite substrate;

            [SerializeField]
            private UISlider slider;

            internal UISlider Slider {
                get {
                    return slider;
                }
            }

            internal Transform Root {
                get {
                    return _root;
                }
            }

            /// <summary>
            /// Values are clamped to 0..1, for example 1.4 becomes 1; with no slider assigned
            /// nothing happens.
            /// </summary>
            public void SetValue(float value) {
                if (slider != null) {
                    slider.value = Mathf.Clamp01(value);
                }
            }
        }
    }
}

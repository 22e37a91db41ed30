/*
 * Static store for camera and graphics settings, persisted in PlayerPrefs. The static constructor
 * subscribes to the FPS counter and sets defaults. LoadSettings restores the saved camera mode,
 * graphics mode and FPS reading, applies graphics without re-saving and computes the screen
 * ratios, and the setters apply and save changes at once.
 */
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Configs
{
    // ReSharper disable once ClassNeverInstantiated.Global
    
    internal static class ArenaSettings
    {
        internal static event System.Action OnChangeCameraMode;

        internal static CameraMode CameraMode { get; private set; }
        internal static GraphicsMode GraphicsMode { get; private set; }

        internal const int DefaultScreenWidth = 1000;
        internal const int DefaultScreenHeight = 625;

        internal static float ScreenWidthRatio { get; private set; }
        internal static float ScreenHeigthRatio { get; private set; }

        private const int LowQualityLevelId = 0;
        private const int HighQualityLevelId = 1;

        internal static int AverageFps { get; private set; }

        /// <summary>
        /// FPS counts as low when no reading has been stored yet or the stored average is under 25.
        /// </summary>
        internal static bool IsLowFps
        {
            get { return _fpsMeasuringTime <= 0 || AverageFps < 25; }
        }

        private static float _fpsMeasuringTime = 0;

        static ArenaSettings()
        {
            GUI_Scripts.InGameGUI.FPSCounter.SceneFps += UpdateFps;
            CameraMode = DevelopManager.IsMobile ? CameraMode.ThirdPerson : CameraMode.Tactic;
            GraphicsMode = GraphicsMode.Sd;
        }
        
        /// <summary>
        /// HD selects quality level 1 and SD level 0; on mobile vSyncCount is set to 2 each time,
        /// and the mode is saved only when saveLocal is true.
        /// </summary>
        private static void SetGraphics(GraphicsMode mode, bool saveLocal)
        {
            GraphicsMode = mode;
            var isHD = mode == GraphicsMode.Hd;
            if (Share.GameScene)
                Share.GameScene.Enviroment.SetGraphicsHD(isHD);

            QualitySettings.SetQualityLevel(isHD ? HighQualityLevelId : LowQualityLevelId);
            if (saveLocal)
                PlayerPrefs.SetInt("GraphicsHD", (int)mode);

            if (DevelopManager.IsMobile)
            {
                QualitySettings.vSyncCount = 2;
            }
        }

        /// <summary>
        /// Only garage-scene readings taken later than the stored one replace the average, and each
        /// accepted reading is saved so IsLowFps keeps it across restarts.
        /// </summary>
        private static void UpdateFps(SceneType scene, float time, int value)
        {
            if (scene != SceneType.Garage || time <= _fpsMeasuringTime)
                return;

            AverageFps = value;
            _fpsMeasuringTime = time;
            PlayerPrefs.SetInt("AverageFps", value);
            PlayerPrefs.SetFloat("FpsMeasuringTime", time);
        }

		/// <summary>
		/// Mobile always uses third person; elsewhere a saved Null camera mode falls back to
		/// Tactic.
		/// </summary>
		internal static void LoadSettings()
        {
            if (DevelopManager.IsMobile)
                CameraMode = CameraMode.ThirdPerson;
            else
            {
                CameraMode = (CameraMode) PlayerPrefs.GetInt("CameraType", (int) CameraMode.Tactic);
                if (CameraMode == CameraMode.Null)
                    CameraMode = CameraMode.Tactic;

                if (CameraMode == CameraMode.Null)
                {
                    GameManager.Instance.LogWarn("Unknown camera mode was loaded, reset to tactic");
                    CameraMode = CameraMode.Tactic;
                }
            }

            // Without a saved key the mode is cast from 1; a Null value is reset to SD.
            GraphicsMode = (GraphicsMode) (PlayerPrefs.HasKey("GraphicsHD") ? PlayerPrefs.GetInt("GraphicsHD") : 1);
            if (GraphicsMode == GraphicsMode.Null)
            {
                GameManager.Instance.LogWarn("Unknown graphics mode was loaded, reset to sd");
                GraphicsMode = GraphicsMode.Sd;
            }
            AverageFps = PlayerPrefs.GetInt("AverageFps", 0);
            _fpsMeasuringTime = PlayerPrefs.GetFloat("FpsMeasuringTime", 0);

			// Passing false applies the loaded mode without writing it back.
			SetGraphics(GraphicsMode, false);
            
            RecalculateScreenRatio();
        }

        internal static void SetGraphicsHd(bool state) { SetGraphics(state ? GraphicsMode.Hd : GraphicsMode.Sd, true); }

        /// <summary>
        /// Mobile requests for other modes are forced to third person with a warning; the cursor
        /// manager is notified before event subscribers, and the mode is saved last.
        /// </summary>
        internal static void SetCameraMode(CameraMode mode)
        {
            if (DevelopManager.IsMobile && mode != CameraMode.ThirdPerson)
            {
                Debug.LogWarningFormat("Try to set non third person camera mode in mobile version, mode: {0}", mode);
                mode = CameraMode.ThirdPerson;
            }

            CameraMode = mode;
            CursorManager.Instance.OnChangeCameraMode();

            if (OnChangeCameraMode != null)
                OnChangeCameraMode();

            PlayerPrefs.SetInt("CameraType", (int)mode);
        }

        internal static void SetCameraMode(bool tacticState)
        {
            SetCameraMode(tacticState ? CameraMode.Tactic : CameraMode.ThirdPerson);
        }

        /// <summary>
        /// Ratios compare the current screen to 1000 x 625, so a 2000 x 1250 screen gives 2 for
        /// both.
        /// </summary>
        internal static void RecalculateScreenRatio()
        {
            ScreenWidthRatio = Screen.width / (float) DefaultScreenWidth;
            ScreenHeigthRatio = Screen.height /(float) DefaultScreenHeight;
        }
    }
}

/*
 * Measures frames per second over fixed sampling periods, keeps recent samples in a ring buffer,
 * and exposes their mean through the static AverageValue. The first 2.5 seconds of real time after
 * Start or Reset are skipped. The readout label is written only in test builds with the FPS
 * display on, or after SetActive(true). On destroy, the truncated average is sent to the server
 * when the client is active, and SceneFps listeners receive the scene type, the seconds spent in
 * the scene and that average.
 */
namespace UnityClient.GUI_Scripts.InGameGUI
{
    using Configs;
    using Managers;
    using TMPro;
    using UnityEngine;
    using Utility;
    using System;

    internal class FPSCounter : MonoBehaviour
    {
        public static event Action<SceneType, float, int> SceneFps;

        /// <summary>
        /// Starts at 30 so that readers get a value before any sample exists; this value is shared
        /// by every instance.
        /// </summary>
        private static float _averageValue = 30f;

        public static float AverageValue
        {
            get { return _averageValue; }
            private set { _averageValue = value; }
        }

        [SerializeField]
        [InspectorButton("Reset")]
        private bool _reset;

        public float UpdatePeriod = 0.2f;
        public float AverageSeconds = 60;
        [TextArea(1, 10)]
        [Tooltip("0-string color, 1-fps, 2-average fps, 3-min fps")]
        public string Format = "FPS [{0}]{1:0}[-]\r\nAvg {2:0}\r\nMin {3:0}";

        /// <summary>
        /// Real time and frame count at the previous sample. The next sample divides the frames
        /// since then by the seconds since then.
        /// </summary>
        private float lastTime, lastFrame;
        private float[] average;
        private int averageIndex;
        private TextMeshPro label;
        private float skipStartFps;

        private bool _state;
        private float _startTime;
        private float _pauseTime;

        #region Unity

        private void Awake()
        {
            _state = DevelopManager.TestBuild && DevelopManager.ShowFps;
            GUIUtils.SetActive(_state, label);
        }

        private void Start()
        {
            label = GetComponent<TextMeshPro>();
            // One slot per sample over AverageSeconds, with at least 3 slots; with the defaults,
            // 60 / 0.2 gives 300 samples.
            average = new float[Mathf.Max(3, Mathf.CeilToInt(AverageSeconds / UpdatePeriod))];
            skipStartFps = Time.realtimeSinceStartup + 2.5f;
            _startTime = Time.time;
        }

        private void Update()
        {
            var timeNow = Time.realtimeSinceStartup;

            // During the warm-up window the label stays blank and no sample is taken. When the
            // window ends, the baseline time and frame are recorded, and setting skipStartFps to 0
            // ends the warm-up.
            if (skipStartFps != 0)
            {
                if (timeNow >= skipStartFps)
                {
                    skipStartFps = 0;
                    lastTime = timeNow;
                    lastFrame = Time.frameCount;
                }

                label.text = string.Empty;
                return;
            }

            // A sample is taken only after more than UpdatePeriod seconds; for example, 13 frames
            // in 0.21 seconds gives about 62 fps.
            if ((timeNow - lastTime) > UpdatePeriod)
            {
                var frameNow = Time.frameCount;
                var fpsNow = (frameNow - lastFrame) / (timeNow - lastTime);
                lastTime = timeNow;
                lastFrame = frameNow;

                var elementsInAverage = average.Length;
                // On the second sample the buffer still holds zeros from index 1 onward, so that
                // sample is copied into all of them and the mean is not pulled toward zero.
                if (averageIndex == 1 && average[1] == 0)
                {
                    //// fill zero elements with first real value
                    for (var i = 1; i < elementsInAverage; i++)
                    {
                        average[i] = fpsNow;
                    }
                }
                else
                {
                    average[averageIndex] = fpsNow;
                }

                // Wraps the write index, so once the buffer is full the oldest sample is
                // overwritten.
                if (++averageIndex >= average.Length)
                    averageIndex = 0;

                AverageValue = 0;
                // Like the mean, the minimum starts at 1000 and is taken over the whole buffer.
                var minFps = 1000f;
                for (var i = 0; i < elementsInAverage; i++)
                {
                    var val = average[i];
                    AverageValue += val;
                    if (val < minFps)
                        minFps = val;
                }

                AverageValue /= elementsInAverage;

                if (_state)
                {
                    // Colour code for the {0} placeholder: green at 40 fps or more, yellow above
                    // 10, red otherwise.
                    var gradientColor = fpsNow >= 40 ? "00FF00" : fpsNow > 10 ? "FFDD00" : "FF0000";
                    label.text = string.Format(Format, gradientColor, fpsNow, AverageValue, minFps);
                }
            }
        }

        private void OnApplicationPause(bool state)
        {
            if (state)
            {
                _pauseTime = Time.time;
            }
            else
            {
                // Moves the start time forward by the paused span, so the scene duration reported
                // on destroy leaves the pause out.
                _startTime += Time.time - _pauseTime;
            }
        }

        private void OnDestroy()
        {
            if (Share.Client.Active)
            {
                // The int cast truncates, so an average of 59.8 is reported as 59.
                Share.SendSceneFPS((int)AverageValue);
            }

            if (SceneFps != null)
            {
                SceneFps.Invoke(Share.CurrentScene.SceneType(), Time.time - _startTime, (int)AverageValue);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Also decides whether Update writes the label; sampling and AverageValue go on either
        /// way.
        /// </summary>
        public void SetActive(bool state)
        {
            GUIUtils.SetActive(state, label);
            _state = state;
        }

        /// <summary>
        /// Clears the samples and restarts the 2.5 second warm-up; the write index keeps its
        /// position.
        /// </summary>
        public void Reset()
        {
            for (var i = 0; i < average.Length; i++)
                average[i] = 0;

            skipStartFps = Time.realtimeSinceStartup + 2.5f;
        }

        #endregion
    }
}

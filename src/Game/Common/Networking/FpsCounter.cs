/*
 * Three frame-rate displays: FpsCounter1 samples frame counts in a coroutine, while FpsCounter2
 * and FpsLayer call FpsCounter.Tick every frame and show its text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Assets.Scripts
{
public class FpsCounter1 : MonoBehaviour
{
    public Text Label;
    public float Frequency = 0.25f;

    private YieldInstruction waitInstruction;

    private int fps = 0;

    void Start ()
    {
        if (Label == null)
        {
            Label = GetComponent<Text>();
        }

        // Built once, so changing Frequency after Start has no effect. Example: 15 frames over
        // 0.25 s gives 60 FPS.
        waitInstruction = new WaitForSeconds(Frequency);

        StartCoroutine(CalculateFps());
    }

    IEnumerator CalculateFps ()
    {
        while (enabled)
        {
            int frames = Time.frameCount;
            float time = Time.realtimeSinceStartup;

            yield return waitInstruction;

            float timeDelta = Time.realtimeSinceStartup - time;
            int frameDelta = Time.frameCount - frames;

            fps = Mathf.RoundToInt(frameDelta/timeDelta);

            Label.text = string.Format("FPS: {0}", fps);
        }
    }
}
}

public class FpsCounter2 : MonoBehaviour
 {
    public UnityEngine.UI.Text FpsText;

    private readonly Unity.GameEngine.FpsCounter _fpsCounter = new Unity.GameEngine.FpsCounter();

     public void Start()
     {
         if (FpsText == null)
         {
             FpsText = GetComponent<UnityEngine.UI.Text>();
         }
     }

     public void Update()
     {
         if (FpsText != null)
         {
             FpsText.text = _fpsCounter.Tick();
         }
     }
 }

namespace Unity.GameEngine
{
    public class FpsCounter
    {
        int _head;
        int _tail;
        /// <summary>
        /// Ring buffer of frame timestamps; _tail is the oldest stamp within the last second and
        /// _head is the newest.
        /// </summary>
        readonly float[] _times = new float[1024];

        public string Tick()
        {
            float time = Time.realtimeSinceStartup;
            _head = (_head + 1) % _times.Length;
            _times[_head] = time;
            while ((time - _times[_tail]) >= 1.0f)
            {
                _tail = (_tail + 1) % _times.Length;
            }

            float delta = time - _times[_tail];
            // Divides the number of frames between tail and head, wrapping around the buffer, by
            // their time span. Example: head 5 and tail 1020 give (5 - 1020 + 1024) % 1024 = 9
            // intervals. A span near zero, as when only one stamp remains, shows None.
            return delta < 0.00001 ? "None" : string.Format("{0:f1}", ((_head - _tail + _times.Length) % _times.Length) / delta);
        }
    }

    public class FpsLayer : MonoBehaviour
    {
        public Text FpsText;

        readonly FpsCounter _fpsCounter = new FpsCounter();

        public void Update()
        {
            // Unlike FpsCounter2, this has no null check, so FpsText must be assigned.
            FpsText.text = _fpsCounter.Tick();
        }
    }
}

namespace Assets.Scripts
{
    public class FpsLayerUnity : Unity.GameEngine.FpsLayer { }
}

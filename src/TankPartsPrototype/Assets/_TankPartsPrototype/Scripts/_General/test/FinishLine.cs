/*
 * Measures a test run. The timer starts on Awake, the start position is taken on the first frame
 * the local player exists, and entering the trigger logs elapsed time, straight-line distance and
 * average speed. For example, 50 units covered in 10 s logs a speed of 5.
 */
using UnityEngine;

namespace UnityClient.test
{
    public class FinishLine : MonoBehaviour
    {
        float startTime;
        bool startPosSet;
        Vector3 startPos;

        void Awake()
        {
            startTime = Time.time;
        }

        void Update()
        {
            if (!startPosSet && Share.Room.CurrentPlayerController != null)
            {
                startPos = Share.Room.CurrentPlayerController.transform.position;
                startPosSet = true;
            }
        }

        void OnTriggerEnter()
        {
            var timePassed = Time.time - startTime;
            var dist = Share.Room.CurrentPlayerController.transform.position - startPos;
            Debug.Log("finish, time: " + timePassed + ", dist: " + dist.magnitude + ", speed: " + dist.magnitude / timePassed);
        }
    }
}

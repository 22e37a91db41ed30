/*
 * Laser strike test component that checks the inspector grade every frame and calls SetGrade
 * whenever it changes. SetGrade only records the grade and logs an error.
 */
using UnityClient.Weapons;
using UnityEngine;

namespace UnityClient.test
{
    public class TestLaserStrike : MonoBehaviour
    {
        [SerializeField]
        private Transform source;
        [SerializeField]
        private Transform target;
        [SerializeField]
        private int _grade;

        GameObject currentLaser;
        Laser1Controller laserController;

        int lastGrade;

        void Start()
        {
            SetGrade(_grade);
        }

        void Update()
        {
            CheckGrade();
        }

        void CheckGrade()
        {
            if (_grade != lastGrade)
            {
                SetGrade(_grade);
            }
        }

        void SetGrade(int grade)
        {
            // Recording the grade first stops CheckGrade from calling again until the inspector
            // value changes.
            lastGrade = grade;
            Debug.LogError("TestLaserStrike.SetGrade not implemented");
        }
    }
}

/*
 * Micro-benchmark component. Each frame it updates a rolling FPS estimate in an inspector field,
 * then runs counter calls of either by-value or by-ref integer addition, chosen by flag, so that
 * their cost shows up in the FPS value. Further test methods compare calling GetComponent inside a
 * loop with caching it once, and fire repeated raycasts from the first object toward the second.
 */
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace UnityClient.test
{
    class PerformanceTest : MonoBehaviour
    {
        [SerializeField]
        GameObject[] objs;

        [SerializeField]
        int counter;
        [SerializeField]
        int fpsCounter;

        [SerializeField]
        bool flag;

        /// <summary>
        /// Number of frames averaged. lastDts is a ring buffer of this size, written at lastDtsId
        /// modulo 100.
        /// </summary>
        const int dtsSize = 100;
        int lastDtsId;
        float[] lastDts = new float[dtsSize];

        void Update()
        {
            CalcFPS();
            TestMethods();
        }

        void TestGetComponent1()
        {
            for (int i = 0; i < counter; i++)
            {
                objs[0].GetComponent<MeshRenderer>().receiveShadows = !objs[0].GetComponent<MeshRenderer>().receiveShadows;
            }
        }

        void TestGetComponent2()
        {
            var smth = objs[0].GetComponent<MeshRenderer>();
            for (int i = 0; i < counter; i++)
            {
                smth.receiveShadows = !smth.receiveShadows;
            }
        }

        void TestRaycasts()
        {
            var ray = new Ray(objs[0].transform.position, objs[1].transform.position - objs[0].transform.position);
            for (int i = 0; i <= counter; i++)
            {
                Physics.Raycast(ray);
            }
        }

        int Sum1(int v1, int v2)
        {
            return v1 + v2;
        }

        int Sum2(ref int v1, ref int v2)
        {
            return v1 + v2;
        }

        void TestMethods()
        {
            int r;

            if (flag)
            {
                for (int i = 0; i < counter; i++)
                {
                    r = Sum1(i, i);
                }
            }
            else
            {
                for (int i = 0; i < counter; i++)
                {
                    r = Sum2(ref i, ref i);
                }
            }
        }

        void CalcFPS()
        {
            lastDts[lastDtsId++ % dtsSize] = Time.deltaTime;

            // Averages only after more than 100 frames have been recorded, so every slot holds a
            // real delta. For example, deltas of 0.02 s each sum to 2 s and give 100 / 2 = 50 FPS.
            if (lastDtsId > dtsSize)
            {
                //calc middle dt
                float middleDt = 0;
                for (int i = 0; i < dtsSize; i++)
                {
                    middleDt += lastDts[i];
                }

                //show FPS
                fpsCounter = (int)(dtsSize / middleDt);
            }

        }
    }
}

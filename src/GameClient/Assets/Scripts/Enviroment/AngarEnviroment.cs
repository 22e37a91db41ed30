/*
 * At Start, makes each Propellers entry non-static and plays its Animation's default clip; every
 * entry needs an Animation.
 */
using UnityEngine;

namespace UnityClient.Enviroment
{
    public class AngarEnviroment : MonoBehaviour
    {
        public GameObject[] Propellers;

        void Start()
        {
            for (int i = 0; i < Propellers.Length; i++)
            {
                Propellers[i].isStatic = false;
                Propellers[i].GetComponent<Animation>().Play();
            }
        }
    }
}

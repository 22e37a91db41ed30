/*
 * Exposes the component through a static Instance set in Awake. With several present, the last one
 * awakened wins.
 */
using UnityEngine;
using UnityClient.Utility;
using UnityClient.Network;
using TorriRex.Model.Config;
using Assets.Scripts.Network;
using UnityClient.Managers;

namespace UnityClient.test
{
    class BundlesTest : MonoBehaviour
    {
        public static BundlesTest Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }
    }
}

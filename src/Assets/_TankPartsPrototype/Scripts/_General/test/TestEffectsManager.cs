/*
 * Spawns effect prefabs under a root transform on a repeating schedule for visual testing. Each
 * entry spawns once its restart interval has passed since its last spawn, and its instance is
 * destroyed once its lifetime has passed. Spawning needs both enabledAll and the entry's own flag,
 * while destruction runs regardless of either.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityClient;

namespace UnityClient.test
{
    public class TestEffectsManager : MonoBehaviour
    {
        [Serializable]
        class EffectEntry
        {
            [SerializeField]
            public bool enabled;
            [SerializeField]
            public GameObject prefab;
            [SerializeField]
            public Vector3 offset;
            [SerializeField]
            public float lifetime;
            [SerializeField]
            public float timeToRestart;

            [HideInInspector]
            public float startTime;
            [HideInInspector]
            public GameObject effectObj;

            /// <summary>
            /// True only while a spawned instance exists and has outlived lifetime seconds.
            /// </summary>
            public bool IsTimeEnded()
            {
                return (Time.time > startTime + lifetime && effectObj != null);
            }

            public bool IsTimeToInst()
            {
                return (Time.time > startTime + timeToRestart);
            }

            public void Inst(Transform root)
            {
                Debug.Log("inst");
                if (effectObj != null)
                {
                    Debug.LogError("try to inst effect that already exist");
                    return;
                }

                var eobj = GameObject.Instantiate(prefab) as GameObject;
                eobj.transform.parent = root;
                eobj.transform.localRotation = Quaternion.identity;
                eobj.transform.localPosition = offset;

                // The restart interval is measured from this spawn time, not from destruction. For
                // example, lifetime 2 and timeToRestart 5 give an effect visible from 0 to 2 s,
                // then again from 5 s.
                startTime = Time.time;
                effectObj = eobj;
            }
        }

        [SerializeField]
        Transform root;

        [SerializeField]
        List<EffectEntry> effects;

        [SerializeField]
        bool enabledAll;

        void Awake()
        {
            foreach (var e in effects)
            {
                // Backdates the last spawn by one restart interval, so every entry becomes due on
                // the first frame after time zero.
                e.startTime = -e.timeToRestart;
            }
        }

        void Update()
        {
            
            foreach (var e in effects)
            {
                if (e.prefab == null)
                {
                    continue;
                }

                if (e.IsTimeEnded())
                {
                    Destroy(e.effectObj);
                }

                if (e.enabled && e.IsTimeToInst() && enabledAll)
                {
                    e.Inst(root);
                }
            }
        }
    }
}

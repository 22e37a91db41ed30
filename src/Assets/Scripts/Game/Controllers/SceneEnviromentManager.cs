/*
 * Keeps the battle scene's ambient decoration and lets console commands switch parts of it on, off
 * or destroy them. Start spawns a flock of gulls from a pool, one per frame, and Update then moves
 * every gull that has been spawned so far. Disable, Enable and Destroy all go through DoForObj,
 * which maps a type keyword to one serialized object, or to a fixed set of them, and applies an
 * action to it. SetGraphicsHD swaps between the HD and SD cloud objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Chat;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Managers
{
    class SceneEnviromentManager : MonoBehaviour, ICustomizable
    {
        [SerializeField] MusicLevelManager _musicLevelManager;

        [SerializeField] GameObject _cloudsHD;
        [SerializeField] GameObject _lowerCloudsHD;
        [SerializeField] GameObject _cloudsSD;
        [SerializeField] GameObject _horizonClouds;
        [SerializeField] GameObject _lowerParticlesClouds;
        [SerializeField] GameObject _decorationParticlesRoot;
        [SerializeField] GameObject _fogManager;
        private Gull[] _gulls;
        [SerializeField] private int _gullsNumber = 15;
        /// <summary>
        /// Number of _gulls slots filled so far; Update loops only up to this count, so it never
        /// reads empty slots while Start is still spawning.
        /// </summary>
        private int _gullsInited;
        private Transform _gullsRoot;
        private Unity.Utils.LogLevel _logLevel = Unity.Utils.LogLevel.Info;

        /// <summary>
        /// Moves one pooled gull in straight lines between random points on a flat plane, choosing
        /// a new point once it has covered the distance to the last one.
        /// </summary>
        private class Gull
        {
            const float Speed = 3f;
            const float YPos = -10f;
            readonly Transform _transform;
            /// <summary>
            /// Starts at 0, and the retarget check needs a negative value, so on the first update
            /// the gull does not move (_forward is still zero) and only retargets on the update
            /// after that.
            /// </summary>
            float _remainedDist;
            Vector3 _forward;
            internal Gull(GameObject obj)
            {
                _transform = obj.transform;
            }

            /// <summary>
            /// Picks a random point within ±MapSize on x and z, at a fixed height of -10; for a map
            /// size of (50, 40), x falls in [-50, 50] and z in [-40, 40].
            /// </summary>
            internal static Vector3 GetNewTargetPos()
            {
                var mapSize = Share.GameScene.MapSize;
                return new Vector3(UnityEngine.Random.Range(-mapSize.x, mapSize.x), YPos, UnityEngine.Random.Range(-mapSize.y, mapSize.y));
            }

            internal void OnUpdate(float dt)
            {
                if (!_transform.gameObject.activeSelf)
                    return;
                // Retargets only once the distance goes below zero, so a gull can pass its target
                // by up to one step. At 3 units/s a 30-unit leg takes about 10 seconds.
                if (_remainedDist < 0)
                {
                    
                    var targetPos = GetNewTargetPos();
                    _transform.LookAt(targetPos);
                    _forward = _transform.forward;
                    _remainedDist = Vector3.Distance(_transform.position, targetPos);
                }

                var dl = Speed * dt;
                _transform.position += _forward * dl;
                _remainedDist -= dl;
            }
        }

        /// <summary>
        /// Runs as a coroutine and yields after each gull, so spawning is spread over _gullsNumber
        /// frames. Each gull starts at one random point and then flies toward another.
        /// </summary>
        private IEnumerator Start()
        {
            _gullsRoot = new GameObject("GullsRoot").transform;
            _gullsRoot.parent = transform;
            _gulls = new Gull[_gullsNumber];
            for (var i = 0; i < _gullsNumber; i++)
            {
                var pos = Gull.GetNewTargetPos();
                var gull = ArenaUtils.InitFromPool(UnityConfigs.UnityInstances.GullTemplate.transform, pos, Quaternion.identity);
                gull.parent = _gullsRoot;
                _gulls[i] = new Gull(gull.gameObject);
                ++_gullsInited;
                yield return null;
            }
        }

        private void Update()
        {
            for (var i = 0; i < _gullsInited; ++i)
            {
                _gulls[i].OnUpdate(Time.deltaTime);
            }
        }
        
        private GameObject GetObj(string type)
        {
            // Lowercases the keyword, so "Sky" and "sky" match the same object; any unknown
            // keyword logs an error and returns null, and DoForObj skips null.
            switch (type.ToLower())
            {
                case "gulls":
                    return _gullsRoot.gameObject;
                case "horizon":
                    return _horizonClouds;
                case "particles":
                    return _lowerParticlesClouds;
                case "fogmanager":
                    return _fogManager;
                case "decoration":
                    return _decorationParticlesRoot;
                case "sky":
                    return _cloudsSD;
                case "music":
                    return _musicLevelManager.gameObject;
                default:
                    this.LogError("wrong type of object {0}", type);
                    return null;
            }
        }

        /// <summary>
        /// Leaves out _cloudsHD and _lowerCloudsHD, so "all" does not touch them; SetGraphicsHD
        /// controls those.
        /// </summary>
        private GameObject[] GetAll()
        {
            return new[] { _horizonClouds, _lowerParticlesClouds, _fogManager, _decorationParticlesRoot, _cloudsSD, _musicLevelManager.gameObject, _gullsRoot.gameObject };
        }

        private void DoForObj(string type, Action<GameObject> action, bool fogState = false)
        {
            this.LogInfo(_logLevel, "handle destroy {0}", type);
            // "all" and "fog" must match exactly, with no lowercasing. Both also set global fog to
            // fogState, which is true only for Enable; Disable and Destroy turn fog off.
            if (type == "all")
            {
                var gos = GetAll();

                foreach (var go in gos)
                {
                    if (go)
                    {
                        action(go);
                    }
                }
                RenderSettings.fog = fogState;
            }
            else if (type == "fog")
            {
                RenderSettings.fog = fogState;
            }
            else
            {
                var go = GetObj(type);
                if (go)
                {
                    action(go);
                }
            }
        }

        /// <summary>
        /// With state true, the two HD cloud layers and the lower particle clouds are shown and the
        /// SD clouds are hidden; with false, the reverse.
        /// </summary>
        public void SetGraphicsHD(bool state)
        {
            GUIUtils.SetActive(state, _cloudsHD, _lowerCloudsHD, _lowerParticlesClouds);
            GUIUtils.SetActive(!state, _cloudsSD);
        }

        /// <summary>
        /// The param argument is not read by Disable, Enable or Destroy.
        /// </summary>
        public void Disable(string type, string param = null)
        {
            DoForObj(type, obj => obj.SetActive(false));
        }

        public void Enable(string type, string param = null)
        {
            DoForObj(type, obj => obj.SetActive(true), true);
        }
        public void Destroy(string type, string param = null)
        {
            // The method group resolves to Unity's Object.Destroy, so each matched GameObject is
            // destroyed rather than hidden.
            DoForObj(type, Destroy);
        }

        public void Info()
        {
            var message = "-";
            ChatConsoleBase.AddConsoleMessage(message);
        }

        public void Help()
        {
            var help = string.Format(
"available commands: disable, destroy\navailable params: horizon, particles, fog, fogmanager, decorations, sky, birds, all");
            ChatConsoleBase.AddConsoleMessage(help);
        }
    }
}

/*
 * Maps each ability id to a pair of inspector-assigned prefabs, a shell and a burst. The lookup
 * dictionary is built lazily on the first GetPrefabs call. A lookup for an id without an entry
 * logs an error and returns null prefabs.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityClient.Effects.Abilities
{
    public class AbilitiesCollection : MonoBehaviour
    {
        /// <summary>
        /// Serializable so Unity shows and saves each shell and burst pair in the inspector.
        /// </summary>
        [Serializable]
        private class AbilEntry
        {
            [SerializeField] private GameObject _shell;
            [SerializeField] private GameObject _burst;
            public GameObject Shell { get { return _shell; } }
            public GameObject Burst { get { return _burst; } }
        }
        [SerializeField] private AbilEntry _fireball;
        [SerializeField] private AbilEntry _megaFireball;
        [SerializeField] private AbilEntry _megaRocket;
        [SerializeField] private AbilEntry _cannonball;
        [SerializeField] private AbilEntry _megaCannonball;
        [SerializeField] private AbilEntry _lightning;
        [SerializeField] private AbilEntry _chainLightning;
        [SerializeField] private AbilEntry _firestorm;
        [SerializeField] private AbilEntry _tower;
        [SerializeField] private AbilEntry _blink;
        [SerializeField] private AbilEntry _burstOut;
        [SerializeField] private AbilEntry _rocketSlower;
        [SerializeField] private AbilEntry _cooldownReset;

        /// <summary>
        /// Null until the first GetPrefabs call, then holds the thirteen entries declared above.
        /// </summary>
        private Dictionary<AbilityId, AbilEntry> _cache;

        private void Init()
        {
            _cache = new Dictionary<AbilityId, AbilEntry>
            {
                {AbilityId.Fireball, _fireball},
                {AbilityId.MegaFireball, _megaFireball},
                {AbilityId.MegaRocket, _megaRocket},
                {AbilityId.Cannonball, _cannonball},
                {AbilityId.MegaCannonball, _megaCannonball},
                {AbilityId.Lightning, _lightning},
                {AbilityId.ChainLightning, _chainLightning},
                {AbilityId.Firestorm, _firestorm},
                {AbilityId.Tower, _tower},
                {AbilityId.Blink, _blink},
                {AbilityId.BurstOut, _burstOut},
                {AbilityId.RocketSlower, _rocketSlower},
                {AbilityId.CooldownReset, _cooldownReset},
            };
        }

        public void GetPrefabs(AbilityId id, out GameObject shell, out GameObject burst)
        {
            if (_cache == null) Init();

            // Ids not listed in Init, such as AbilityId.None, are reported and both outputs are
            // set to null. Callers must therefore handle a null shell and a null burst.
            if (!_cache.ContainsKey(id))
            {
                Debug.LogErrorFormat("prefabs for ability {0} was not found", id);
                shell = null;
                burst = null;
                return;
            }

            var res = _cache[id];
            shell = res.Shell;
            burst = res.Burst;
        }
    }
}

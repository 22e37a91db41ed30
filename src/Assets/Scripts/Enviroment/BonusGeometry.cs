/*
 * Shows one map bonus through a nested serializable BonusVisualEffect, whose Active flag is the
 * bonus state. Start shows the bonus silently when the current battle lists _bonusNum as
 * available, and Update spins the geometry while it is active. Reset shows it and can play the
 * appear sound. PickUp hides it, plays the pickup sound for a non-null player and then invokes
 * OnGetCallback. Both refresh a lazily created radar icon whose type follows Active.
 */
using TorriRex.Game.Bonus;
using TorriRex.Model.Config;
using System;
using UnityClient.Hud;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityEngine;

namespace UnityClient.Enviroment
{
    public class BonusGeometry : MonoBehaviour
    {
        [SerializeField]
        private BonusType _bonusType;

        [SerializeField]
        private int _bonusNum;

        [SerializeField]
        private BonusVisualEffect _visualEffect;

        [SerializeField]
        private AudioSourceController _pickUpAudio;

        [SerializeField]
        private AudioSourceController _appearAudio;

        private IMapElement _radarIcon;

        public BonusType BonusType
        {
            get
            {
                return _bonusType;
            }
        }

        public int BonusNumber
        {
            get
            {
                return _bonusNum;
            }
        }

        public bool Active
        {
            get
            {
                return _visualEffect.Active;
            }
        }

        /// <summary>
        /// Invoked at the end of every PickUp, including one with a null player.
        /// </summary>
        public Action OnGetCallback { get; set; }

        void Start()
        {
            if (Share.IsInBattle() && Share.CurrentBattle != null && Share.CurrentBattle.Bonuses != null && Share.CurrentBattle.Bonuses.Available(_bonusNum))
            {
                // false skips the appear sound on this first showing.
                Reset(false);
            }
        }


        void Update()
        {
            _visualEffect.OnUpdate(Time.deltaTime);
        }

        private void UpdateRadarIcon()
        {
            if (_radarIcon == null)
            {
                // Without a scene or radar manager no icon is made, and the next call tries again.
                if (Share.GameScene == null || Share.GameScene.Gui.RadarIconsManager == null)
                {
                    return;
                }
                _radarIcon = Share.GameScene.Gui.RadarIconsManager.AddIcon(gameObject, RadarTypeElement.BonusEnabled);
                if (_radarIcon == null)
                {
                    Debug.LogError("Error create bonus icon");
                    return;
                }
            }
            // Runs after SetActive in both callers, since the icon type reads Active.
            _radarIcon.SetType(Active ? RadarTypeElement.BonusEnabled : RadarTypeElement.BonusDisabled);
        }

        public void Reset(bool playAudio = true)
        {
            _visualEffect.SetActive(true);
            if (playAudio && _appearAudio != null)
            {
                _appearAudio.Play();
            }
            UpdateRadarIcon();
        }

        public void PickUp(Player player)
        {
            _visualEffect.SetActive(false);
            if (player != null && _pickUpAudio != null)
            {
                _pickUpAudio.Play(player);
            }
            UpdateRadarIcon();
            if (OnGetCallback != null)
            {
                OnGetCallback();
            }
        }

        [Serializable]
        class BonusVisualEffect
        {
            private const float RotationSpeed = 45.0f; 

            [SerializeField]
            private Transform _bonusGeometryTransform;

            [SerializeField]
            private GameObject _attentionParticlesRoot;

            [SerializeField]
            private ParticleSystem[] _attentionParticles;

            [SerializeField]
            private GameObject _pickUpParticlesRoot;

            [SerializeField]
            private ParticleSystem[] _pickUpParticles;

            public bool Active { get; private set; }

            /// <summary>
            /// The attention root and the geometry follow state, and the pickup root takes the
            /// opposite. Only the particle set that matches the new state is played, and null
            /// entries are skipped.
            /// </summary>
            public void SetActive(bool state) 
            {
                if (_attentionParticlesRoot != null)
                {
                    _attentionParticlesRoot.SetActive(state);
                }
                if (_pickUpParticlesRoot != null)
                {
                    _pickUpParticlesRoot.SetActive(!state);
                }
                if (_bonusGeometryTransform != null)
                {
                    _bonusGeometryTransform.gameObject.SetActive(state);
                }
                // Active is recorded before the particle loop, so a null array still leaves the
                // state correct.
                Active = state;
                var particles = (state ? _attentionParticles : _pickUpParticles);
                if (particles == null)
                {
                    return;
                }
                
                foreach (var ps in particles)
                {
                    if (ps != null)
                    {
                        ps.Play();
                    }
                }
            }

            public void OnUpdate(float dt)
            {
                if (Active && _bonusGeometryTransform != null)
                {
                    // Turns 45 degrees per second about local up, so dt 0.02 turns 0.9 degrees.
                    _bonusGeometryTransform.Rotate(Vector3.up, RotationSpeed * dt);
                }
            }
        }
    }
}

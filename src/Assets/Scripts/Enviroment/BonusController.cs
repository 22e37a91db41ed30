/*
 * Shows one map bonus whose look is picked by bonusType: Damage, Health and Energy each have
 * geometry, idle particles and pickup particles. Start resets the bonus only when the current
 * battle lists BonusNumber as available. ResetBonus stops the pickup particles, shows the chosen
 * geometry with its idle particles, clears PickedUp and plays the appear sound. BonusPickedUp sets
 * PickedUp, hides the geometry, stops the idle particles and plays the pickup effects. Both end in
 * UpdateRadarIcon, which keeps one radar icon per bonus in step with PickedUp.
 */
using TorriRex.Model.Config;
using System;
using UnityClient.Hud;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Enviroment
{
    public class BonusController : MonoBehaviour
    {
        [SerializeField]
        private BonusType _type;

        [SerializeField]
        private SphereCollider _collider;

        [SerializeField]
        private GameObject _core;

        [SerializeField]
        private ParticleSystem[] _regularParticles;

        [SerializeField]
        private ParticleSystem[] _disappearParticles;

        [SerializeField]
        private AudioSourceController pickupAudioController;

        [SerializeField]
        private AudioSourceController appearAudioController;

        [SerializeField]
        private AudioSourceController _pickUpAudio;

        [SerializeField]
        private AudioSourceController _appearAudio;

        public BonusType bonusType;
        public GameObject HealthGeometry;
        public GameObject HealthParticles;
        public GameObject HealthParticlesPickUp;
        public GameObject DamageGeometry;
        public GameObject DamageParticles;
        public GameObject DamageParticlesPickUp;
        public GameObject OxladGeometry;
        public GameObject OxladParticles;
        public GameObject OxladParticlesPickUp;
        /// <summary>
        /// The index passed to the battle's Bonuses.Available in Start.
        /// </summary>
        public int BonusNumber;

        public bool PickedUp { get; private set; }

        private IMapElement _radarIcon;

        void Start()
        {
            if (Share.IsInBattle() && Share.CurrentBattle != null && Share.CurrentBattle.Bonuses != null && Share.CurrentBattle.Bonuses.Available(BonusNumber))
            {
                ResetBonus();
            }
        }

        /// <summary>
        /// Null objects are skipped, and so is a particles object with no ParticleSystem.
        /// </summary>
        void EnableBonus(GameObject geometry, GameObject particles)
        {
            if (geometry)
            {
                geometry.SetActive(true);
            }

            if (particles)
            {
                var ps = particles.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.Play();
                }
            }
        }

        void UpdateRadarIcon()
        {
            // The icon is created lazily. If the scene or its radar manager is missing, the call
            // returns and creation is tried again on the next update.
            if (_radarIcon == null)
            {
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
            // The icon type mirrors PickedUp, so PickedUp must be set before this is called.
            _radarIcon.SetType(PickedUp ? RadarTypeElement.BonusDisabled : RadarTypeElement.BonusEnabled);
        }

        void ResetGeometryForPickUp(GameObject geometry, GameObject particles, GameObject pickUpParticles, bool playPickUp)
        {
            if (geometry)
            {
                geometry.SetActive(false);
            }

            if (particles && particles.GetComponent<ParticleSystem>())
            {
                particles.GetComponent<ParticleSystem>().Stop();
            }

            // The pickup burst plays only when asked; callers pass player != null.
            if (playPickUp && pickUpParticles && pickUpParticles.GetComponent<ParticleSystem>())
            {
                pickUpParticles.GetComponent<ParticleSystem>().Play();
            }
        }

        public void ResetBonus()
        {
            // Pickup particles left from an earlier pickup are stopped for all three types,
            // whatever the current type is.
            ArenaUtils.StopParticles(new[]
                {
                    DamageParticlesPickUp, HealthParticlesPickUp, OxladParticlesPickUp
                });

            switch (bonusType)
            {
                case BonusType.Damage:
                    EnableBonus(DamageGeometry, DamageParticles); 
                    break;
                case BonusType.Health: 
                    EnableBonus(HealthGeometry, HealthParticles);
                    break;
                case BonusType.Energy: 
                    EnableBonus(OxladGeometry, OxladParticles); 
                    break;
                default:
                    // A type outside the three handled ones throws before PickedUp or the icon
                    // changes.
                    throw new ArgumentException("unexpected bonus Type: " + bonusType);
            }

            PickedUp = false;
            UpdateRadarIcon();

            // When the appear controller is missing, an error is logged instead of a sound being
            // played.
            if (gameObject != null && appearAudioController != null)
            {
                appearAudioController.Play();
            }
            else
            {
                MonoBehaviourUtils.LogError(this, "appear audio controller was not set");
            }
        }

        /// <summary>
        /// Virtual; TutorialBonusController overrides it to run a callback after this handling.
        /// </summary>
        public virtual void BonusPickedUp(Player player)
        {
            PickedUp = true;

            // With a controller set, the sound plays only for a non-null player. A missing
            // controller is warned about only once the game scene is initialised.
            if (pickupAudioController)
            {
                if (player)
                {
                    pickupAudioController.Play(player);
                }
            }
            else if (Share.GameScene != null && Share.GameScene.Inited)
            {
                MonoBehaviourUtils.LogWarn(this, "pick up audio controller was not set");
            }

            // Unlike ResetBonus, an unhandled type falls through silently and still leaves
            // PickedUp true. A null player hides the bonus with no pickup burst.
            switch (bonusType)
            {
                case BonusType.Damage:
                    ResetGeometryForPickUp(DamageGeometry, DamageParticles, DamageParticlesPickUp, player != null);
                    break;
                case BonusType.Health:
                    ResetGeometryForPickUp(HealthGeometry, HealthParticles, HealthParticlesPickUp, player != null);
                    break;
                case BonusType.Energy:
                    ResetGeometryForPickUp(OxladGeometry, OxladParticles, OxladParticlesPickUp, player != null);
                    break;
            }

            UpdateRadarIcon();
        }

    }
}

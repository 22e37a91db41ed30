/*
 * Tutorial shooting target that stays inert until Init is called and is held still every frame. On
 * death it raises a static event, plays its death sound, spawns pooled wreck and explosion
 * effects, hides itself and adds one to a static kill count.
 */
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient;
using UnityClient.Controllers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Bots
{
    public class TutorialTarget : BotBase, UnityClient.SoundScripts.SoundContainer 
    {
        public GameObject DeadTarget;
        [SerializeField]
        private float explosionLifetime = 5f;
        public GameObject Explosion;
        public static int TargetsDie = 0;
        private UnityClient.SoundScripts.PlayerSounds_Script _sounds;
        
        public TutorialTarget()
        {
        }

        public static event System.Action onDeath;

        /// <summary>
        /// Left empty so setup happens only through Init, which assigns the team before running
        /// base.Start.
        /// </summary>
        protected override void Start()
        {

        }

        protected override void Update()
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            base.Update();
        }

        public void Init()
        {
            SetTeam(Team.Red);
            base.Start();
            SetConfigParameters(BotsConfig.BotParams[BotType.TutorialTarget]);

            _sounds = ArenaUtils.InitSubcontroller<UnityClient.SoundScripts.PlayerSounds_Script>(UnityClient.Configs.UnityConfigs.Audio.PlayerAudioTemplate, transform);
        }

        /// <summary>
        /// _sounds is set in Init, so Init must run before death. The wreck lasts 5 seconds and the
        /// explosion lasts explosionLifetime seconds.
        /// </summary>
        public override void Death()
        {
            if(onDeath != null)
                onDeath();

            _sounds.deathSourceController.Play(this);

            _sounds.OnDestroyParent();

            ArenaUtils.InitFromPool(DeadTarget.name, transform.position, transform.rotation, 5f);
            ArenaUtils.InitFromPool(Explosion.name, transform.position, transform.rotation, explosionLifetime);

            gameObject.SetActive(false);
            TargetsDie += 1;
        }

        public UnityClient.SoundScripts.PlayerSounds_Script SoundsSource()
        {
            return _sounds;
        }

        public string Name()
        {
            return name;
        }
    }
}

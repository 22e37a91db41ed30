// Stand-in for the Unity player's own part (the host), the battle's ability prefabs (UnityInstancesConfig's
// AbilitiesCollection) beside the cannonball's (TutorialScene.cs): each entry's shell carries the controller that its
// ability's animation looks up on it (PlayerShipAbilities.PlayAbilityAnimation, Player.Blink, AbilityTowerController),
// the burst of a shell that flies the explosion it leaves, the burst out's explosion the event of its animation
// (DealDamage); and the effects' prefabs (EffectsCollection), each carrying the controller that a ship's effect
// animation looks up. Blank objects; no art.
using System;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class Player
    {
        const string AbilityScripts = "UnityClient.Effects.Abilities.";
        const string BurstScript = "UnityClient.Effects.AbilityBurstExplosionController";
        const float ShellLifetime = 5f; // the seconds a flying shell lives at most (HitableAbility.lifetime)

        // The other abilities' entries: the shells that fly to their target (the fireballs, the mega cannonball with its
        // shadow, the rockets) with their bursts; the area effects (the lightning's sphere, the firestorm, the chain
        // lightning's bolt); the effects on the ship (blink, cooldown reset, burst out's explosion); the tower.
        static void AbilityPrefabs()
        {
            var abilities = Inspector.Get(Instances(), "_abilities");
            void Entry(string field, GameObject shell, GameObject burst = null)
            {
                var entry = Inspector.Get(abilities, field);
                Inspector.Set(entry, "_shell", shell);
                if (burst != null) Inspector.Set(entry, "_burst", burst);
            }
            Entry("_fireball", Shell("AbilityFireball", "Fireball", ("isMega", false)), Blank("AbilityFireballBurst", BurstScript));
            Entry("_megaFireball", Shell("AbilityMegaFireball", "Fireball", ("isMega", true)), Blank("AbilityMegaFireballBurst", BurstScript));
            Entry("_megaCannonball", Shell("AbilityMegaCannonball", "Cannonball", ("isMega", true),
                ("CannonBallShadow", Blank("AbilityMegaCannonballShadow", "UnityClient.Mobs.MobShadowScript"))), Blank("AbilityMegaCannonballBurst", BurstScript));
            Entry("_megaRocket", Shell("AbilityMegaRocket", "Megarocket", ("rocketType", "Megarocket")), Blank("AbilityMegaRocketBurst", BurstScript));
            Entry("_rocketSlower", Shell("AbilityRocketSlower", "Megarocket", ("rocketType", "RocketSlower")), Blank("AbilityRocketSlowerBurst", BurstScript));

            var lightning = Prefab("AbilityLightning", AbilityScripts + "LightningStrike");
            if (lightning.GetComponent<Collider>() == null) lightning.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            Entry("_lightning", lightning.gameObject);
            Entry("_firestorm", Blank("AbilityFirestorm", AbilityScripts + "Firestorm"));
            var chain = Prefab("AbilityChainLightning", AbilityScripts + "ChainLightning");
            Inspector.Set(chain, "lightningBoltTemplate", Prefab("AbilityChainLightningBolt", typeof(ParticleSystem)).gameObject);
            Entry("_chainLightning", chain.gameObject);

            Entry("_blink", Blank("AbilityBlink", AbilityScripts + "LocalAbility"));
            Entry("_cooldownReset", Blank("AbilityCooldownReset", AbilityScripts + "LocalAbility"));
            var burstOut = Prefab("AbilityBurstOut", BurstScript);
            if (burstOut.GetComponent<ClipEvent>() == null) burstOut.gameObject.AddComponent<ClipEvent>().Set(burstOut, "DealDamage");
            Entry("_burstOut", burstOut.gameObject);
            var tower = Prefab("AbilityTower", "UnityClient.Bots.AbilityTowerController");
            if (tower.GetComponent<Collider>() == null) tower.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 4f, 2f);
            Entry("_tower", tower.gameObject, Resources.Load<GameObject>("AbilityTowerBurst"));
        }

        // The effects' prefabs on a ship (UnityInstancesConfig's EffectsCollection) that the ship's effect animation
        // instantiates: each carries the controller that it looks up (LocalAbility: the shield's, the invulnerabilities'
        // and the repair's own kinds).
        static void EffectPrefabs()
        {
            var effects = Inspector.Get(Instances(), "_effects");
            foreach (var (field, type) in new[]
            {
                ("_reduceEnergy", "LocalAbility"), ("_freezing", "LocalAbility"), ("_startInvul", "Invulnerability"),
                ("_doubleDamage", "LocalAbility"), ("_shield", "Shield"), ("_invul", "Invulnerability"), ("_repair", "Healing"),
                ("_rage", "LocalAbility"), ("_rocketSlower", "LocalAbility"),
            })
                Inspector.Set(effects, field, Blank("Effect" + field, AbilityScripts + type));
        }

        // A shell that flies to its target (a HitableAbility), as the cannonball's: a trigger sphere on a rigidbody, the
        // seconds it lives, its controller's inspector values.
        static GameObject Shell(string path, string type, params (string Field, object Value)[] values)
        {
            var shell = Prefab(path, AbilityScripts + type);
            if (shell.GetComponent<Rigidbody>() != null) return shell.gameObject;
            shell.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            shell.gameObject.AddComponent<Rigidbody>();
            Inspector.Set(shell, "lifetime", ShellLifetime);
            foreach (var (field, value) in values) Inspector.Set(shell, field, value);
            return shell.gameObject;
        }

        // The event of a prefab's animation clip (as SavedOnClick stands for a button's saved OnClick): its method without
        // a parameter, called once each time the prefab is spawned, in the frame after, when its controller's parameters
        // are set.
        sealed class ClipEvent : MonoBehaviour
        {
            [SerializeField] Component _target;
            [SerializeField] string _method;
            bool _spawned;

            public void Set(Component target, string method)
            {
                _target = target;
                _method = method;
            }

            void OnEnable() => _spawned = true;

            void Update()
            {
                if (!_spawned) return;
                _spawned = false;
                _target.GetType().GetMethod(_method, Type.EmptyTypes).Invoke(_target, null);
            }
        }
    }
}

/*
 * Tutorial enemy helicopter with variants chosen in the inspector. It wakes with self-directed
 * attack and movement, so it stays passive until StartAttack switches both strategies to the
 * player and picks its targets. The variant selects the bot parameters and the attack type selects
 * the weapon parameters. isImmortal keeps a hit from taking its last point. Death fires onDeath
 * and clears every rocket in the tutorial scene, and DestroyThis plays the death sound before the
 * base destruction.
 */
using System;
using TorriRex.Model.Config;
using UnityClient.Bots;
using UnityClient.Configs;
using UnityClient.DataManagers;
using UnityClient.Managers;
using UnityClient.Mobs;
using UnityClient.Models.ComplexModels;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;
using Object = UnityEngine.Object;
using TorriRex.Model.Battle;

namespace UnityClient.Tutorial {
  public class TutorialHelicopter1 : HelicopterScript, SoundContainer {
    public enum TutorialHelicopterType {
      Undefined,
      Helicopter1,
      Helicopter2,
      Helicopter3
    }

    [SerializeField]
    TutorialHelicopterType helicopterType;

    public const float BladesSpeed = -675.0f;
    [HideInInspector]
    public Action onDeath;
    [HideInInspector]
    public bool isImmortal;

    PlayerSounds_Script _sounds;

    protected override void AwakeInit() {
      AttackStrategy = MonsterStrategy.Self;
      MoveStrategy = MonsterStrategy.Self;
      _sounds = ArenaUtils.InitSubcontroller<PlayerSounds_Script>(UnityConfigs.Audio.PlayerAudioTemplate, transform);
      base.AwakeInit();
    }

    public void StartAttack() {
      MoveStrategy = MonsterStrategy.Player;
      AttackStrategy = MonsterStrategy.Player;
      DetermineMoveTarget();
      DetermineAttackTarget();
    }

    protected override WeaponParameters GetWeaponParameters() {
      if (attackType == AttackType.Rocket) {
        return BotsWeaponConfig.data[BotWeaponType.TutorialHelicopterRocket];
      }
      if (attackType == AttackType.SingleBullet) {
        return BotsWeaponConfig.data[BotWeaponType.TutorialHelicopterBullet];
      }
      // Any attack type other than Rocket or SingleBullet logs an error and falls back to the
      // bullet parameters.
      Debug.LogError("unknown attack Type: " + attackType + " for object " + name);
      return BotsWeaponConfig.data[BotWeaponType.TutorialHelicopterBullet];
    }

    protected override BotParams GetBotParams() {
      if (helicopterType == TutorialHelicopterType.Helicopter3) {
        return BotsConfig.BotParams[BotType.HelicopterRocket];
      }
      return BotsConfig.BotParams[BotType.TutorialHelicopter];
    }

    public override void DamageApplied(HitInfo hit) {
      if (isImmortal) {
        // Caps the damage at Health minus one, but never below zero. With Health 10 and a 25-point
        // hit, Amount becomes Min(25, Max(9, 0)) = 9. With Health 1, Amount becomes 0.
        hit.Damage.Amount = Mathf.Min(hit.Damage.Amount, Mathf.Max(Health - 1, 0));
      }
      base.DamageApplied(hit);
    }

    public override void DestroyThis() {
      _sounds.deathSourceController.Play(this);
      _sounds.OnDestroyParent();
      base.DestroyThis();
    }

    public override void Death() {
      if (onDeath != null) {
        onDeath();
      }
      // After base death handling, rockets are cleared through the game scene. The as-cast
      // requires Share.GameScene to be a TutorialSceneManager; otherwise it yields null and the
      // call throws.
      base.Death();
      (Share.GameScene as TutorialSceneManager).DestroyAllRockets();
    }

    public PlayerSounds_Script SoundsSource() {
      return _sounds;
    }

    public string Name() {
      return name;
    }
  }
}

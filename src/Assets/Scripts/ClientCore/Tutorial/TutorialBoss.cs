/*
 * Boss helicopter for the tutorial exam fight. Start sets its attack and movement strategies to
 * follow the player, and Update keeps its attack target on the current player. It reports
 * effect-type hits through onAbilityDamage before normal damage handling. On death it calls onDie,
 * plays its death sound, spawns a pooled object from the tutorial scene's DeadPiranha entry that
 * despawns after 5 seconds, and hides every object in Geometry.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityClient.Bots;
using UnityClient.Configs;
using UnityClient.DataManagers;
using UnityClient.Managers;
using UnityClient.Mobs;
using UnityClient.Models.ComplexModels;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;
using Random = UnityEngine.Random;
using TorriRex.Model.Battle;

namespace UnityClient.Tutorial {
  public class TutorialBoss : HelicopterScript, SoundContainer {

    public GameObject PiranyaDead;
    public List<GameObject> Geometry = new List<GameObject>();
    [HideInInspector]
    public Action onDie;
    [HideInInspector]
    public Action onAbilityDamage;

    PlayerSounds_Script _sounds;


    protected override void Start() {
      AttackStrategy = MonsterStrategy.Player;
      MoveStrategy = MonsterStrategy.Player;
      _sounds = ArenaUtils.InitSubcontroller<PlayerSounds_Script>(UnityConfigs.Audio.PlayerAudioTemplate, transform);
      base.Start();
    }

    protected override void Update() {
      base.Update();

      // Points the attack target at the player's transform whenever a player controller exists and
      // the stored target differs from it. With no player instance, the target is left as it is.
      if (CurrentPlayerController.Instance != null
        && CurrentAttackTarget != CurrentPlayerController.Instance
        ) {
        CurrentAttackTarget = CurrentPlayerController.Instance.transform;
      }
    }

    protected override BotParams GetBotParams() {
      return BotsConfig.BotParams[BotType.TutorialBoss];
    }

    private bool IsAbilityDamage(DamageType dt) {
      // Only DamageType.Effect counts as ability damage, so other hits reach base handling without
      // the callback.
      return dt == DamageType.Effect;
    }

    public override void DamageApplied(HitInfo hit) {
      if (IsAbilityDamage(hit.Damage.Type) && onAbilityDamage != null) {
        onAbilityDamage();
      }
      base.DamageApplied(hit);
    }

    protected override Vector3 GetFirePoint() {
      // Always fires from the first fire point, so FirePoints needs at least one entry.
      return FirePoints[0].position;
    }

    public override void Death() {
      base.Death();
      // onDie runs after base.Death, whereas TutorialHelicopter1 calls its onDeath before its base
      // death.
      if (onDie != null) {
        onDie();
      }
      _sounds.deathSourceController.Play(this);
      _sounds.OnDestroyParent();
      var deadPiranha = Share.TutorialScene.GetObj(TutorialSceneManager.TutorialStuffType.DeadPiranha);
      Transform deadHelicopter = ArenaUtils.InitFromPool(deadPiranha.transform, transform);
      ArenaUtils.PoolDespawn(deadHelicopter, 5f);
      foreach (var bit in Geometry) {
        bit.SetActive(false);
      }
    }

    /// <summary>
    /// SoundsSource and Name supply the SoundContainer members.
    /// </summary>
    public PlayerSounds_Script SoundsSource() {
      return _sounds;
    }

    public string Name() {
      return name;
    }
  }
}

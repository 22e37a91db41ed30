using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Bots
{
    /// <summary>The tower that a player's Tower ability puts up (the server's BotType.AbilityTower bot): it stands on
    /// its owner's side, hides when the server's state says it disappears and bursts when it dies.</summary>
    public class AbilityTowerController : BotBase, SoundContainer
    {
        private const float BurstLifetime = 5f;

        private PlayerSounds_Script _sounds;
        private GameObject _burstPrefab;

        protected virtual void Awake()
        {
            _sounds = ArenaUtils.InitSubcontroller<PlayerSounds_Script>(UnityConfigs.Audio.PlayerAudioTemplate, transform);
        }

        /// <summary>Puts up the tower of the owner's ability; another player's tower is a blank (its owner's client drives it).</summary>
        public static AbilityTowerController Make(Player owner, BattleMob mob)
        {
            GameObject shell, burst;
            UnityConfigs.UnityInstances.Abilities.GetPrefabs(AbilityId.Tower, out shell, out burst);
            var tower = (AbilityTowerController)Make(shell, mob.Info.CreationPos.FromNet(), Quaternion.identity, mob, owner.Team, owner.Id != Share.Client.User.Id);
            tower.name = mob.Id.ToString();
            tower._burstPrefab = burst;
            Share.GameScene.Gui.CreateTowerGuiObjs(tower.gameObject, owner.Name(), tower.Enemy);
            return tower;
        }

        public void SetStateFromServer(TowerState state)
        {
            if (state == TowerState.Disappear)
            {
                SetTeam(Team.Dead);
                gameObject.SetActive(false);
            }
        }

        public override void Death()
        {
            SetTeam(Team.Dead);
            if (_burstPrefab != null)
                ArenaUtils.PoolDespawn(ArenaUtils.InitFromPool(_burstPrefab.transform, transform), BurstLifetime);
            DestroyThis();
        }

        public PlayerSounds_Script SoundsSource()
        {
            return _sounds;
        }

        public string Name()
        {
            return name;
        }
    }
}

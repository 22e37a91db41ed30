/*
 * Common base for bot-controlled gameplay objects. It judges hostility against the local player's
 * team, exposes the battle model as a mob, and supplies the HUD anchor for the name label. It
 * ignores network shot and position updates, and bots are created through Make, which can flag the
 * new bot as blank.
 */
using UnityEngine;
using TorriRex.Model.Battle;
using TorriRex.Model.Player;
using UnityClient;
using UnityClient.Controllers;
using UnityClient.UI;
using UnityClient.Utility;
using Logger = UnityClient.Utility.Logger;
using UnityClient.Bots;
using TorriRex.Model.Config;

namespace UnityClient.Bots
{
    public abstract class BotBase : GamePlayObject
    {
        public GameObject HudNamePlace;
        protected bool isBlank = false;

        public override bool Enemy
        {
            get
            {
                // Hostility is judged only from the current player controller's team against this
                // bot's team.
                return UnityClient.Utility.TeamUtils.IsEnemies(Share.Room.CurrentPlayerController.Team, Team);
            }
        }

        public BattleMob MobModel { get { return this.Model as BattleMob; } }
        
        public virtual void MarkAsBlank()
        {
            isBlank = true;
        }

        public override GameObject GetPlaceForName()
        {
            return HudNamePlace;
        }

        protected virtual void SetConfigParameters(BotParams parameters) { }

        public override void Shot(ShotInfo info) { }

        public override void Position(ObjectPosition pos) { }

        public static new BotBase Make(GameObject origin, Vector3 instPos, Quaternion instRot, BattleMob battleObj, Team team, bool blank)
        {
            BotBase go = (BotBase)GamePlayObject.Make(origin, instPos, instRot, battleObj, team);
            if (blank)
                go.MarkAsBlank();

            return go;
        }
    }
}

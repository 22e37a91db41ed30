/*
 * Runs the base pickup handling, then onGet if it is set, so listeners see PickedUp already true.
 */
using TorriRex.Game.Bonus;
using System;
using UnityClient.PlayerScripts;

namespace UnityClient.Enviroment
{
    public class TutorialBonusController : BonusController
    {
        public Action onGet;

        public override void BonusPickedUp(Player player)
        {
            base.BonusPickedUp(player);

            if (onGet != null)
            {
                onGet();
            }
        }
    }
}

/*
 * A local ability with no initialisation or per-frame work; destruction is left entirely to the
 * LocalAbility base.
 */
using TorriRex.Model.Battle;
using UnityClient.Effects.ControllersEffects;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Effects.Abilities
{
    class BlasterHit : LocalAbility
    {
        public override void Init(Effect effect, PlayerScripts.Player player)
        {

        }

        void Update()
        {
        }

        public override void DestroyThis()
        {
            base.DestroyThis();
        }
    }
}

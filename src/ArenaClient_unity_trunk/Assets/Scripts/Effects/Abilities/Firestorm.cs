/*
 * AOEAbility whose SetRadius override ignores the radius it is given.
 */
using TorriRex.Model.Battle;
using UnityClient.Controllers;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;
using Config = TorriRex.Model.Config;

namespace UnityClient.Effects.Abilities
{
	class Firestorm : AOEAbility
	{
		protected override void SetRadius(float radius)
		{
		}
	}
}

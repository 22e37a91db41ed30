/*
 * LocalAbility that only carries an inspector-set array of particle systems.
 */
using UnityEngine;
using UnityClient.Controllers;

namespace UnityClient.Effects.Abilities
{
	class Healing : LocalAbility
	{
		[SerializeField]
		ParticleSystem[] particles;
	}
}

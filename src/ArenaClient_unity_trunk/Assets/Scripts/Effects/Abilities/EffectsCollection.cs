/*
 * Maps effect ids to inspector-assigned prefabs, building the lookup lazily on the first GetEffect
 * call. Several ids share one prefab, such as DoubleDamage and TutorialDoubleDamage.
 */
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityClient.Effects.Abilities
{
	public class EffectsCollection : MonoBehaviour
	{
		[SerializeField]
		private GameObject _slow,
			_reduceEnergy,
			_freezing,
			_startInvul,
			_doubleDamage,
			_shield,
			_invul,
			_repair,
			_rage,
			_rocketSlower,
			_nextCrit,
			_imprRocketSlower;

		Dictionary<EffectId, GameObject> _cache;

		void Init()
		{
			this._cache = new Dictionary<EffectId, GameObject>()
			{
				{EffectId.Slow, this._slow},
				{EffectId.ReduceEnergy, this._reduceEnergy},
				{EffectId.Freezing, this._freezing},
				{EffectId.StartInvul, this._startInvul},
				{EffectId.DoubleDamage, this._doubleDamage},
				{EffectId.TutorialDoubleDamage, this._doubleDamage},
				{EffectId.Shield, this._shield},
				{EffectId.Invul, this._invul},
				{EffectId.Repair, this._repair},
				{EffectId.ImprInvul, this._repair},
				{EffectId.Rage, this._rage},
				{EffectId.ImprFireball, this._freezing},
				{EffectId.RocketSlower, this._rocketSlower},
				{EffectId.NextCrit, this._nextCrit},
				{EffectId.ImprRocketSlower, this._imprRocketSlower}
			};
		}

		public GameObject GetEffect(EffectId id)
		{
			// Built only once, so later changes to the serialized fields are not reflected in the
			// cache.
			if (this._cache == null)
			{
				this.Init();
			}

			// Unmapped ids log an error and return null; a mapped id can still return null if its
			// field is unassigned.
			if (!this._cache.ContainsKey(id))
			{
				Debug.LogErrorFormat("prefab for effect {0} was not found", id);
				return null;
			}
			return this._cache[id];
		}
	}
}

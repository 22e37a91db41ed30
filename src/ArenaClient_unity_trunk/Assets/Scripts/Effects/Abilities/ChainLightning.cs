/*
 * Draws lightning bolts from the effect's position to nearby game objects, and on from each of
 * them to further objects, then damages every bolt's target repeatedly until the object is
 * destroyed. SetParams supplies the owner, radii, lifetime and shell id and has to run before
 * Start, which builds all bolts once. Each object is claimed by at most one bolt through the
 * shared hittingControllers set. Update refreshes bolt visuals and drops bolts whose target is
 * gone or out of range. The damage coroutine sends a hit for each remaining bolt every damageDelay
 * seconds unless the effect is blank.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityClient.Controllers;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Managers;

namespace UnityClient.Effects.Abilities
{
	using Config = TorriRex.Model.Config;
	class ChainLightning : MonoBehaviour
	{
		[SerializeField]
		GameObject lightningBoltTemplate;
		[SerializeField]
		float distScaleCoef = 1;

		float areaRadius = 20;
		float secondaryRadius = 15;

		TimeSpan lifetime = TimeSpan.FromSeconds(5);
		bool isBlank = false;
		int shellId;

	    Player master;

	    protected float damageDelay { get { return 0.1f; } }

		/// <summary>
		/// Every object already targeted by a bolt; FindTargets and CreateSubChain skip these so no
		/// object is chained twice.
		/// </summary>
		HashSet<GamePlayObject> hittingControllers;

		List<BoltController> bolts = new List<BoltController>();
		List<int> _boltsToRemove = new List<int>();
		void Start()
		{
			var targets = this.FindTargets(transform.position, areaRadius);
			// Primary targets are claimed before any sub-chain is built, so sub-chains never bolt
			// to another primary target.
			this.hittingControllers = new HashSet<GamePlayObject>(targets);
			foreach (var controller in targets)
			{
				this.CreateChain(controller, transform, secondaryRadius, ref this.bolts);
			}

			if (!this.isBlank)
			{
				StartCoroutine(DealDamageRoutine(this.damageDelay));
			}
			// Destroying the object also ends DealDamageRoutine.
			Destroy(this.gameObject, (float)lifetime.TotalSeconds);
		}

		void Update()
		{
			for (int index = 0; index < this.bolts.Count; index++)
			{
			    if (this.bolts[index].ReachTarget())
			    {
			        this.bolts[index].ResetEffectParams();
			    }
                else
                {

                    this._boltsToRemove.Add(index);
                }
			}

		    // Indices were collected in ascending order, and removing from the last keeps earlier
		    // indices valid. Example: failing bolts 0 and 2 of three are removed as 2, then 0.
		    for (int index = this._boltsToRemove.Count - 1; index >= 0; index--)
		    {
		        this.bolts.RemoveAt(_boltsToRemove[index]);
		    }
		    this._boltsToRemove.Clear();
		}

		IEnumerable<GamePlayObject> FindTargets(Vector3 pos, float radius)
		{
			var cols = Physics.OverlapSphere(pos, radius, 1 << 15);
			var res = new HashSet<GamePlayObject>();
			for (int index = 0; index < cols.Length; index++)
			{
				// Colliders are mapped to the GamePlayObject on their root; the set merges several
				// colliders of one object into a single target.
				var gpo = cols[index].transform.root.GetComponent<GamePlayObject>();
				if (gpo)
				{
					if (this.hittingControllers == null || !this.hittingControllers.Contains(gpo))
					{
						if (gpo != this.master)
						{
							res.Add(gpo);
						}
					}
				}
			}
			return res;
		}

		BoltController CreateBolt(Transform source, GamePlayObject targetController, Transform parentTransform)
		{
			var pos = (source == null ? this.transform.position : source.position);

			Transform boltGO = ArenaUtils.InitFromPool(lightningBoltTemplate.transform, pos, Quaternion.identity);
			boltGO.parent = parentTransform;
			var particles = boltGO.GetComponent<ParticleSystem>();
			boltGO.gameObject.SetActive(true);
			var res = new BoltController(
				this,
				source,
				targetController,
				particles,
				this.areaRadius
				);
			res.ResetEffectParams();

			return res;
		}

		void CreateSubChain(GamePlayObject sourceTargetController, Transform parentTransform, float radius, ref List<BoltController> bolts)
		{
			var _targets = this.FindTargets(sourceTargetController.transform.position, radius);
			foreach (var target in _targets)
			{
				// Needed even though FindTargets filters claimed objects: the recursion below can
				// claim a later entry of this same list.
				if (this.hittingControllers.Contains(target))
				{
					continue;
				}


				bolts.Add(this.CreateBolt(sourceTargetController.transform, target, parentTransform));
				// Claimed before recursing so the depth-first walk can't come back to it.
				this.hittingControllers.Add(target);


				this.CreateSubChain(target, parentTransform, radius, ref bolts);
			}
		}

		void CreateChain(GamePlayObject firstTargetController, Transform parentTransform, float radius, ref List<BoltController> bolts)
		{
			// first
			bolts.Add(this.CreateBolt(null, firstTargetController, parentTransform));

			// next
			this.CreateSubChain(firstTargetController, parentTransform, radius, ref bolts);
		}

		IEnumerator DealDamageRoutine(float delay)
		{
				while (true)
			{
				for (int index = 0; index < this.bolts.Count; index++)
				{
					this.bolts[index].DealDamage();
				}
				yield return new WaitForSeconds(delay);
			}
		}

		class BoltController
		{
			ChainLightning parent;

			public Transform source { get; private set; }
			public GamePlayObject targetController { get; private set; }

			ParticleSystem boltParticles;
			float _maxDistance;

			public BoltController(ChainLightning parent,Transform source, GamePlayObject targetController, ParticleSystem boltParticles, float maxDistance)
			{
				this.parent = parent;
				this.source = source;
				this.targetController = targetController;
				this.boltParticles = boltParticles;
				_maxDistance = maxDistance;
			}

			public void ResetEffectParams()
			{
				var pos = (this.source == null ? this.parent.transform.position : this.source.position);

				this.boltParticles.transform.position = pos;
				// Looks at the point mirrored through pos, which turns the particles away from the
				// target. Example: pos (0,0,0) and target (10,0,0) look at (-10,0,0), with start
				// size 10 times distScaleCoef.
				this.boltParticles.transform.LookAt(pos * 2 - this.targetController.transform.position);
				this.boltParticles.startSize = Vector3.Distance(pos, this.targetController.transform.position) * this.parent.distScaleCoef;
			}

			public void DealDamage()
			{
				// A destroyed target compares equal to null in Unity, so its bolt stops dealing
				// damage.
				if (this.targetController == null)
				{
					return;
				}

				var info = new HitInfo
				{
					AbilityId = AbilityId.ChainLightning,
					ShootId = this.parent.shellId,
					Actor = this.parent.master.Id,
					Victim = this.targetController.Id
				};

				Share.BattleActions.AbilityHit(info);
			}

			public bool ReachTarget()
			{
				var pos = (this.source == null ? this.parent.transform.position : this.source.position);
				// _maxDistance is areaRadius as it stood when the bolt was created; Update drops
				// the bolt once this returns false.
				return this.targetController != null && Vector3.Distance(pos, this.targetController.transform.position) < this._maxDistance;
			}
		}

		public void SetParams(Player master, float primaryRadius, float secondaryRadius, TimeSpan lifetime, int shellId, bool isBlank)
		{
			this.master = master;
			this.areaRadius = primaryRadius;
			this.secondaryRadius = secondaryRadius;
			this.lifetime = lifetime;
			this.shellId = shellId;
			this.isBlank = isBlank;
		}
	}
}

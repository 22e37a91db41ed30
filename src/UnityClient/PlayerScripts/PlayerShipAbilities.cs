/*
 * Turns a player's ability use into outgoing shot messages and turns confirmed shots back into
 * on-screen effects. UseAbility picks where the ability is aimed (the GUI target, the scene
 * selector position or the ship itself), then one of several senders builds a ShotInfo and passes
 * it to the battle actions. When a shot comes back through AbilityUsed, PlayAbilityAnimation
 * spawns a pooled prefab at the place GetAnimInstPlace chooses and sets it up according to the
 * ability type. Travelling shells are stored in AbilityShells by shell id, so that later destroy
 * events, such as an instant fireball explosion, can reach them. The selected ability is stored
 * here and checked against three static id lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using TorriRex.Model.Config;
using TorriRex.Model.Battle;
using UnityClient.Cameras;
using static UnityClient.Configs.UnityConfigs;
using UnityClient.Controllers;
using UnityClient.Effects;
using UnityClient.Effects.Abilities;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;
using Unity.Utils;
using AbilityExtensions = TorriRex.Model.Config.AbilityExtensions;

namespace UnityClient.PlayerScripts
{
    /// <summary>
    /// Each instance serves one Player and reads that player's model, transform and weapon
    /// controller for ability levels, positions and the fire point.
    /// </summary>
    public class PlayerShipAbilities
    {
        /// <summary>
        /// Starts with no ability selected and no registered shells.
        /// </summary>
        public PlayerShipAbilities(Player controller)
        {
            _player = controller;
            selectedAbility = AbilityId.None;
            AbilityShells = new Dictionary<int, HitableAbility>();
        }

		private Player _player;

        /// <summary>
        /// Abilities aimed with the scene selector; IsSelectableAbility checks membership with a
        /// linear search, so the order of entries does not matter.
        /// </summary>
        public static readonly AbilityId[] AbilitiesWithSelecter = {
                                                                   AbilityId.Cannonball, 
                                                                   AbilityId.Lightning,
                                                                   AbilityId.Fireball,
                                                                   AbilityId.MegaFireball,
                                                                   AbilityId.MegaCannonball,
                                                                   AbilityId.Firestorm,
																   AbilityId.MegaRocket,
																   AbilityId.ChainLightning,
																   AbilityId.RocketSlower
                                                               };
        /// <summary>
        /// Checked against the current selection by IsFindFancedTargetAbilitySelected.
        /// </summary>
        public static readonly AbilityId[] FindFancedTargetAbilities = {
                                                           AbilityId.Cannonball,
                                                           AbilityId.MegaCannonball,
                                                           AbilityId.Firestorm,
                                                           AbilityId.Lightning,
                                                           AbilityId.ChainLightning
                                                           };

        /// <summary>
        /// Checked against the current selection by IsTargetAbilitySelected; unlike the selector
        /// list, it leaves out Lightning, Firestorm and ChainLightning.
        /// </summary>
        public static readonly AbilityId[] TargetAbilities = {
                                                                AbilityId.Cannonball,
                                                                AbilityId.Fireball,
                                                                AbilityId.MegaFireball,
                                                                AbilityId.MegaCannonball,
                                                                AbilityId.MegaRocket,
                                                                AbilityId.RocketSlower
                                                             };

        /// <summary>
        /// Changed only through SelectAbility; None means nothing is selected.
        /// </summary>
        public AbilityId selectedAbility { get; private set; }
        /// <summary>
        /// Shell controllers keyed by shell id, added when a projectile animation is spawned;
        /// Dictionary.Add throws if the same id is added twice.
        /// </summary>
        public Dictionary<int, HitableAbility> AbilityShells { get; private set; }

        //---------------------------------------------
        #region Private methods

        private Vector3 InitPos { get { return _player.WeaponController != null ? _player.WeaponController.firePoint.position : _player.transform.position; } }

        /// <summary>
        /// Aims at the current GUI target when the raycast from the fire point to it hits nothing
        /// within that distance; otherwise it aims at the selector position, or at the first hit on
        /// the way there. The out transform still holds the GUI target in the fallback case,
        /// because it is never cleared.
        /// </summary>
        private void FindFireballTarget(out Transform targetTransform, out Vector3 targetPos) { 
            targetTransform = Share.GameScene.Gui.CurrentTargetTransform;
            var playerPos = _player.WeaponController.firePoint.position;
            if(targetTransform != null && !Physics.Raycast(playerPos, targetTransform.position - playerPos, Vector3.Distance(playerPos, targetTransform.position), 65536)) {
                targetPos = targetTransform.position;
                return;
            }

            // Fallback: if something lies between the fire point and the selector, the shot lands
            // on that hit point instead of passing through it.
            RaycastHit hit;
            var selectorPos = Share.GameScene.SceneService.GetSelecterPosition();
            if(Physics.Raycast(playerPos, selectorPos - playerPos, out hit, Vector3.Distance(playerPos, selectorPos), 65536))
                targetPos = hit.point;
            else
                targetPos = selectorPos;
        }

        /// <summary>
        /// Cannonball and rocket-style shots take the selector position as the aim point and keep
        /// any GUI target, so the shot can carry both.
        /// </summary>
        private void FindAbilityShotTarget(out Transform targetTransform, out Vector3 targetPos)
        {
            targetPos = Share.GameScene.SceneService.GetSelecterPosition();
            targetTransform = Share.GameScene.Gui.CurrentTargetTransform;
        }

        /// <summary>
        /// Decides where each ability is aimed; every branch sets both out values, so callers
        /// always receive defined values.
        /// </summary>
        private void FindAbilityTarget(AbilityId abilityType, out Transform targetTransform, out Vector3 targetPos)
        {
            switch (abilityType)
			{
				case AbilityId.Fireball:
				case AbilityId.MegaFireball:
                    FindFireballTarget(out targetTransform, out targetPos);
					break;

				case AbilityId.Cannonball:
				case AbilityId.MegaCannonball:
                case AbilityId.MegaRocket:
                case AbilityId.RocketSlower:
                    FindAbilityShotTarget(out targetTransform, out targetPos);
					break;

                // Area abilities aim only at a ground point and carry no target transform.
                case AbilityId.Lightning:
                case AbilityId.Firestorm:
                    targetTransform = null;
                    targetPos = Share.GameScene.SceneService.GetSelecterPosition();
                    break;

                // Self-cast abilities aim at the player's own ship.
                case AbilityId.Tower:
                case AbilityId.Repair:
                case AbilityId.Shield:
                case AbilityId.Invul:
                case AbilityId.Speed:
                case AbilityId.NextCrit:
                case AbilityId.AddHealth:
                case AbilityId.CooldownReset:
                case AbilityId.Rage:
                case AbilityId.Blink:
                case AbilityId.BurstOut:
                case AbilityId.ShadowFly:
                        targetTransform = _player.transform;
                        targetPos = _player.transform.position;
                        break;

                case AbilityId.ChainLightning:
                    targetTransform = null;
                    targetPos = Share.GameScene.SceneService.GetSelecterPosition();
                    break;
                    
				// Unlisted ids log an error and get no target, with the world origin as the aim
				// point.
				default:
                    Debug.LogError("unexpected ability Type for finding target: " + abilityType);
                    targetTransform = null;
                    targetPos = Vector3.zero;
					break;
			}
		}

		/// <summary>
		/// Gives the spawned shell the owner's tag, a target (the transform when one exists,
		/// otherwise the fixed point), and the owner, shell id and burst prefab; blank shells are
		/// marked as such. Returns null when the object has no HitableAbility, and in that case
		/// nothing else is set.
		/// </summary>
		private HitableAbility SetHitableAbility(GameObject obj, GameObject burstPrefab, Transform targetTransform, Vector3 targetPosition, bool isBlank, int shellId)
		{
			obj.tag = _player.gameObject.tag;
			var abilLogic = obj.GetComponent<HitableAbility>();
			if (abilLogic == null)
			{
				Debug.LogError("not found controller");
				return null;
			}
			if (targetTransform != null)
			{
				abilLogic.SetTarget(targetTransform);
			}
			else
			{
				abilLogic.SetTarget(targetPosition);
			}
			abilLogic.SetParams(burstPrefab, _player.gameObject, _player.Id, shellId, targetPosition);
			if (isBlank)
			{
				abilLogic.MarkAsBlank();
			}

			return abilLogic;
		}

        /// <summary>
        /// Area abilities read duration and radius from the config at the level stored in this
        /// player's ship model, so another player's area uses that player's level.
        /// </summary>
        private void SetAOEAbility(GameObject obj, bool isBlank, AbilityId abilityId, int shellId)
        {
            obj.tag = _player.gameObject.tag;
            var abilLogic = obj.GetComponent<AOEAbility>();
            if (abilLogic == null)
            {
                Debug.LogError("not found controller");
                return;
            }

            var level = _player.Model.Ship.Abilities.Level(abilityId);
            var descr = AbilityConfig.Get(abilityId);
            var duration = descr.Duration(level);
            var radius = descr.Radius(level);

            abilLogic.SetParams(abilityId, shellId, duration, radius, isBlank);
        }

        /// <summary>
        /// The level comes from the local user's current ship, or is fixed at 1 for blank shots;
        /// the configured diameter is passed for both size parameters.
        /// </summary>
        private void SetChainlightning(GameObject obj, AbilityId abilityId, int shellId, bool isBlank )
        {
            var abilLogic = obj.GetComponent<ChainLightning>();

            var descr = AbilityConfig.Get(abilityId);
            var level = isBlank ? 1 : Share.Client.User.CurrentShip.Abilities.Level(abilityId);
            var duration = descr.Duration(level);
            var diametr = descr.Diametr(level);

            abilLogic.SetParams(_player, diametr, diametr, duration, shellId, isBlank);
        }

        /// <summary>
        /// The burst size uses the local user's ship level for BurstOut, whichever player owns the
        /// effect.
        /// </summary>
        private void BurstOut(GameObject animationObj, int shellId)
        {
            var logic = animationObj.GetComponent<AbilityBurstExplosionController>();
            var descr = AbilityConfig.Get(AbilityId.BurstOut);
            var level = Share.Client.User.CurrentShip.Abilities.Level(AbilityId.BurstOut);
            logic.SetParams(_player, descr.Diametr(level), AbilityId.BurstOut, shellId);
        }

		/// <summary>
		/// Started as a coroutine by AbilityUsed but never yields a value, so all of its work runs
		/// in the first step, straight away.
		/// </summary>
		private IEnumerator PlayAbilityAnimation(AbilityId abilityId, Transform target, Vector3 targetPos, bool isBlankShot, DateTime time, int shellId)
		{
			// Tower gets no animation here.
			if(abilityId == AbilityId.Tower)
                yield break;

            // Cannonballs are always played as blank shells, even for the local player, so they
            // also get the start-time acceleration below.
            if(abilityId == AbilityId.Cannonball)
            {
                isBlankShot = true;
            }

			// Both the shell and the burst prefab come from the ability registry; only the shell
			// is spawned here, while the burst is passed on to hitable shells.
			GameObject shell, burst;
		    UnityInstances.Abilities.GetPrefabs(abilityId, out shell, out burst);

			Vector3 instPos;
			Quaternion instRot;
			GetAnimInstPlace(abilityId, shell, target, targetPos, out instPos, out instRot);
            
		    // The shell object is taken from the pool and placed at the position and rotation that
		    // GetAnimInstPlace returned.
		    var animationObj = ArenaUtils.InitFromPool(shell.transform, instPos, instRot).gameObject;

			switch (abilityId)
			{
				case AbilityId.Fireball:
				case AbilityId.MegaFireball:
			        // Fireball shells are registered so that AbilityUsed or UseFireball can later
			        // tell them to explode.
			        var abilController = SetHitableAbility(animationObj, burst, target, targetPos, isBlankShot, shellId);
                    AbilityShells.Add(shellId, abilController);
			        break;
				
				case AbilityId.Cannonball:
				case AbilityId.MegaCannonball:
				case AbilityId.MegaRocket:
                case AbilityId.RocketSlower:
				    var controller = SetHitableAbility(animationObj, burst, target, targetPos, isBlankShot, shellId);
				    // Only blank projectiles receive the shot's start time through
				    // AccelerateForStartTime.
				    if (isBlankShot)
				    {
				        controller.AccelerateForStartTime(time);
				    }
				    AbilityShells.Add(shellId, controller);
					break;

                // Blink passes the spawned object to Player.Blink instead of configuring it here.
                case AbilityId.Blink:
			        _player.Blink(animationObj);
					break;

                case AbilityId.Lightning:
                case AbilityId.Firestorm:
			        SetAOEAbility(animationObj, isBlankShot, abilityId, shellId);
                    break;

                case AbilityId.ChainLightning:
                    SetChainlightning(animationObj, abilityId, shellId, isBlankShot);
                    break;

                case AbilityId.BurstOut:
                    BurstOut(animationObj, shellId);
                    break;

                // The CooldownReset effect only needs its owner to be set.
                case AbilityId.CooldownReset:
                    animationObj.GetComponent<LocalAbility>().SetOwner(_player);
                    break;

				// Other ids, such as Repair or Shield, log an error here after the pooled object
				// has already been placed.
				default:
                    Debug.LogError("ability animation Obj doesn't set, ability Type: " + abilityId);
					break;
			}
		}

		/// <summary>
		/// Fireballs have two send paths: an instant explosion, where hits are worked out locally,
		/// or a travelling shot, which sends no hits.
		/// </summary>
		private void UseFireball(AbilityId abilityId, Transform target, Vector3 targetPos)
		{
            var rocketShotDir = targetPos - InitPos;
            var dist = rocketShotDir.magnitude;
            // The mega variant passes 100 instead of 70 to the instant-explosion check.
            var explosionTime = abilityId == AbilityId.MegaFireball ? 100f : 70f;
            var lvl = _player.Model.Ship.Abilities.Level(abilityId);
		    // The radius is half of the configured diameter at the ship's level; for example, a
		    // diameter of 12 gives a radius of 6.
		    var explosionRadius = AbilityConfig.Get(abilityId).Diametr(lvl) * 0.5f;
		    // In the instant case, every enemy inside the radius gets a HitInfo whose damage comes
		    // from the player model, and the shot is sent with Param 0 and those hits attached;
		    // with no enemies found, Hits stays null.
		    if (BattleRocket.IsInstantlyExploded(dist, explosionTime))
		    {
		        var victims = WeaponUtils.EnemiesInArea(targetPos, explosionRadius);
		        var hits = victims != null ? victims.Select(id => new HitInfo { Victim = id, AbilityId = abilityId }).ToArray() : null;
                if(hits != null)
                    for (int i = 0; i < hits.Length; i++)
                        hits[i].Damage = _player.Model.GetDamage(hits[i]);

                var shellId = Share.CurrentBattle.NextShotId();
                // The target id falls back to ObjectId.None when there is no target transform.
                var targetPlayerTransform = target != null ? target.GetComponent<GamePlayObject>().Id : ObjectId.None;
                _player.Log(Unity.Utils.LogLevel.Debug, "find enemies: victims {0}, hits {1}, target {2}", victims == null, hits == null, targetPlayerTransform);
                var shot = new ShotInfo
                {
                    AbilityId = abilityId,
                    Id = shellId,
                    Target = targetPlayerTransform,
                    TargetPos = targetPos.ToNet(),
                    Param = 0,
                    Hits = hits,
                    Time = DateTime.UtcNow
                };
                _player.Log(Unity.Utils.LogLevel.Info, "use ability: {0}", shot);
                Share.BattleActions.UseAbility(shot);
                // The shell is found only if it is already registered under this new id; it is
                // then told to explode one second from now with the same hits, otherwise a warning
                // is logged.
                if (AbilityShells.ContainsKey(shellId))
                {
                    AbilityShells[shellId].ReceiveDestroy(DateTime.UtcNow + TimeSpan.FromSeconds(1), targetPlayerTransform, targetPos, hits);
                }
                else
                {
                    _player.LogWarn("ability shell {0} was not found, ability type {1}", shellId, abilityId);
                }
                return;
		    }

		    // A travelling fireball sends no hits and puts the distance plus 20 in Param, so a
		    // target 30 units away gives 50; AbilityUsed treats any Param of at least 0.00001 as a
		    // non-instant shot.
		    var msg = new ShotInfo
			{
                AbilityId = abilityId,
                Id = Share.CurrentBattle.NextShotId(),
                Target = target.ObjectId(),
                TargetPos = targetPos.ToNet(),
                Param = dist + 20f,
                Hits = null,
                Time = DateTime.UtcNow
            };

            Share.BattleActions.UseAbility(msg);
		}

        /// <summary>
        /// The Param of a cannonball shot is the flight time that Cannonball.GetShootDuration works
        /// out from the fire point (or the ship) to the aim point; no hits are sent.
        /// </summary>
        private void UseCannonball(AbilityId abilityId, Transform target, Vector3 targetPos)
	    {
            var shootDuration = Cannonball.GetShootDuration(abilityId, InitPos, targetPos);
            var shellId = Share.CurrentBattle.NextShotId();
	        var msg = new ShotInfo
			{
                AbilityId = abilityId,
                Id = shellId,
                Target = target.ObjectId(),
                TargetPos = targetPos.ToNet(),
                Param = shootDuration,
                Hits = null,
                Time = DateTime.UtcNow
            };

            _player.Log(Unity.Utils.LogLevel.Info, "use cannonball: {0}", msg);
            Share.BattleActions.UseAbility(msg);
	    }

        /// <summary>
        /// Lightning and Firestorm share this sender with Param 0; FindAbilityTarget always gives
        /// them a null target transform.
        /// </summary>
        private void UseFirestorm(AbilityId abilityId, Transform target, Vector3 targetPos)
        {
            var msg = new ShotInfo
            {
                AbilityId = abilityId,
                Id = Share.CurrentBattle.NextShotId(),
                Target = target.ObjectId(),
                TargetPos = targetPos.ToNet(),
                Param = 0,
                Hits = null,
                Time = DateTime.UtcNow
            };
            
            _player.Log(Unity.Utils.LogLevel.Info, "use firestorm {0}", msg);
            Share.BattleActions.UseAbility(msg);
        }

        #endregion
        //---------------------------------------------
        #region Public methods

        public void GetAnimInstPlace(AbilityId abilityId, GameObject shellPrefab, Transform target, Vector3 targetPos, out Vector3 pos, out Quaternion rot)
		{
			// Projectiles start at the weapon fire point, or at the ship when it has no weapon
			// controller; area effects start at the aim point, and self effects at the ship.
			switch (abilityId)
			{
				case AbilityId.Cannonball:
				case AbilityId.Fireball:
				case AbilityId.MegaFireball:
				case AbilityId.MegaCannonball:
				case AbilityId.MegaRocket:
                case AbilityId.RocketSlower:
					if (_player.WeaponController)
					{
						pos = _player.WeaponController.firePoint.position;
						rot = _player.WeaponController.firePoint.rotation;
					}
					else
					{
						pos = _player.transform.position;
						rot = _player.transform.rotation;
					}
					break;

				// Lightning follows a target transform when one is given, for example from a
				// received shot; otherwise it uses the aim point with the prefab's own rotation.
				case AbilityId.Lightning:
					if (target == null)
                    {
						pos = targetPos;
			            rot = shellPrefab.transform.rotation;
                    }
					else
					{
						pos = target.position;
						rot = target.rotation;
					}
					break;

                case AbilityId.ChainLightning:
                case AbilityId.Firestorm:
                    pos = targetPos;
                    rot = Quaternion.identity;
                    break;

				case AbilityId.Repair:
				case AbilityId.Shield:
				case AbilityId.Invul:
				case AbilityId.Speed:
                case AbilityId.Blink:
                case AbilityId.BurstOut:
                case AbilityId.CooldownReset:
					pos = _player.transform.position;
					rot = _player.transform.rotation;
					break;

				// The tower appears 3 units above the ship, upright.
				case AbilityId.Tower:
                    pos = _player.transform.position + Vector3.up * 3;
					rot = Quaternion.identity;
					break;

				// Unlisted ids log an error and fall back to the ship's own position and rotation.
				default:
				    Debug.LogError("anim inst place is not set for ability " + abilityId);
					pos = _player.transform.position;
					rot = _player.transform.rotation;
					break;
					
			}
		}

        /// <summary>
        /// True only for ids in AbilitiesWithSelecter.
        /// </summary>
        public bool IsSelectableAbility(AbilityId abilityId)
        {
            return Array.IndexOf(AbilitiesWithSelecter, abilityId) >= 0;
        }

		// selecting ability for the further use
		public void SelectAbility(AbilityId abilityType)
		{
			selectedAbility = abilityType;
            // Mobile controls are told only when a real ability is chosen, not when the selection
            // is cleared.
            if (DevelopManager.IsMobile && abilityType != AbilityId.None)
            {
                MobileControl.OnSelectAbility();
            }
        }

        /// <summary>
        /// Checks the current selection, not a given id.
        /// </summary>
        public bool IsFindFancedTargetAbilitySelected()
        {
            return Array.IndexOf(FindFancedTargetAbilities, selectedAbility) >= 0;
        }

        public bool IsTargetAbilitySelected()
        {
            return Array.IndexOf(TargetAbilities, selectedAbility) >= 0;
        }

		/// <summary>
		/// Handles a confirmed shot: effect-type abilities spawn nothing here, and fireballs may
		/// also be detonated.
		/// </summary>
		public void AbilityUsed(ShotInfo info)
        {
            if (!info.AbilityId.IsEffect())
            {
                var targetObject = Share.GameScene.FindObject(info.Target);
                var targetTransform = targetObject != null ? targetObject.transform : null;
                // Shots from anyone other than the local user are played as blanks; if the target
                // object is not found, the transform is simply null.
                _player.StartCoroutine(PlayAbilityAnimation(info.AbilityId, targetTransform, info.TargetPos.Value.FromNet(), _player.Id != Share.Client.User.Id, info.Time, info.ShellId));
            }

		    // A fireball whose Param is about zero is the instant kind sent by UseFireball; if its
		    // shell is registered, it is destroyed one second after the shot time, with no hits.
		    if (info.AbilityId == AbilityId.Fireball || info.AbilityId == AbilityId.MegaFireball)
		    {
                if (info.Param < 0.00001f && AbilityShells.ContainsKey(info.ShellId))
		            AbilityShells[info.ShellId].ReceiveDestroy(info.Time + TimeSpan.FromSeconds(1), info.Target, info.TargetPos.Value.FromNet(), null);
		    }
		}

        /// <summary>
        /// Needs the ability to be Ready at the current UTC time and a current battle to exist; the
        /// model is asked first.
        /// </summary>
        public bool CanUseAbility(AbilityId id)
        {
            return _player.Model.AbilityState(id, DateTime.UtcNow) == AbilityState.Ready && Share.CurrentBattle != null;
        }

        /// <summary>
        /// Refuses while the settings panel is open unless allowWithSettingsPanel is set; after a
        /// successful use, only a CurrentPlayerController also clears its selection.
        /// </summary>
        public bool TryUseAbility(AbilityId id, bool allowWithSettingsPanel)
        {
            if (!CanUseAbility(id) || (!allowWithSettingsPanel && Share.GameScene.Gui.SettingsPanel.gameObject.activeSelf))
                return false;

            UseAbility(id);
            var player = _player as CurrentPlayerController;
            if(player != null)
                player.DeselectAbility();
            return true;
        }

		/// <summary>
		/// Finds the aim first, then sends through the sender for the ability type; the generic
		/// path below covers rockets, self-cast abilities and the rest.
		/// </summary>
		public void UseAbility(AbilityId abilityType)
		{
			Transform target;
			Vector3 targetPos;
			FindAbilityTarget(abilityType, out target, out targetPos);

		    if (abilityType == AbilityId.Fireball || abilityType == AbilityId.MegaFireball)
		    {
		        UseFireball(abilityType, target, targetPos);
                return;
		    }

            if (abilityType == AbilityId.Cannonball || abilityType == AbilityId.MegaCannonball)
            {
                UseCannonball(abilityType, target, targetPos);
                return;
            }

            if (abilityType == AbilityId.Firestorm || abilityType == AbilityId.Lightning)
            {
                UseFirestorm(abilityType, target, targetPos);
                return;
            }

            // For the remaining abilities, Param is the straight distance from InitPos to the aim
            // point; for a self-cast ability that starts at the ship, this is 0.
            var rocketShotDir = targetPos - InitPos;
            var dist = rocketShotDir.magnitude;
            var msg = new ShotInfo
            {
                AbilityId = abilityType,
                Id = Share.CurrentBattle.NextShotId(),
                Target = target == null ? ObjectId.None : target.GetComponent<GamePlayObject>().Id,
                TargetPos = targetPos.ToNet(),
                Param = dist,
                Time = DateTime.UtcNow,
            };
            Share.BattleActions.UseAbility(msg);
            // Only this generic path clears the selected ability; the fireball, cannonball and
            // firestorm paths return before reaching it.
            SelectAbility(AbilityId.None);
            _player.Log(Unity.Utils.LogLevel.Info, "use ability: {0}", msg);
        }

        #endregion
    }
}

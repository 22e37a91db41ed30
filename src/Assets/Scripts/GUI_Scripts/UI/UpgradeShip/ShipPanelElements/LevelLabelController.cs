/*
 * Shows a ship's level and progress percentage, with a second bar for experience the player
 * missed. SetLevelProgress runs AnimateRoutine on the garage scene object; it draws the state
 * after expChanging and, when that change is negative, grows the bar frame by frame up to the
 * ship's real level and progress. _animRoutine and _animating track the running routine, so a
 * request for the same ship is ignored while one runs and a new ship restarts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.Utility;
using TMPro;
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip {
	class LevelLabelController : MonoBehaviour {
		#region variables

		[SerializeField] private UISprite levelProgressBar;
		[SerializeField] private UISprite potentialLevelProgressBar;
		[SerializeField] private Vector2 progressBarWidthRange;

		[SerializeField] private TextMeshPro _levelProgressValue;
		[SerializeField] private GlowAnimation levelProgressGloss;
		[SerializeField] private GlowAnimation potentialLevelProgressGloss;

		[SerializeField] private TextMeshPro _levelValue;
		[SerializeField] private ShineAnimation levelValueShine;

		/// <summary>
		/// Seconds to fill one whole level.
		/// </summary>
		private float _levelProgressAnimationDuration = 4.0f;
		private float _displaingProgr;

		private Coroutine _animRoutine;
		private bool _animating;

		#endregion

		#region parameters

		public ShipId ShipId { get; private set; }

		#endregion

		#region MonoBehaviour
		private void OnDisable() {
			if (levelValueShine) {
				levelValueShine.StopAnimation();
			}
			if (levelProgressGloss) {
				levelProgressGloss.StopAnimation();
			}
			if (_animRoutine != null) {
				if (Share.GarageScene) {
					Share.GarageScene.StopCoroutine(_animRoutine);
				}
				_animRoutine = null;
			}
		}
		#endregion

		private IEnumerator AnimateRoutine(int expChanging, int missedExp) {
			_animating = true;
			Ship ship = Share.Client.User.Ships[ShipId];
			if (ship == null) {
				SetProgress(1, 0, 0);
				_animating = false;
				yield break;
			}
			// At max level neither a change nor missed experience is shown.
			if (ship.GetLevel() == ship.MaxLevel() && expChanging != 0) {
				expChanging = 0;
				missedExp = 0;
			}

			var displaingLvl = ship.GetLevel(expChanging);
			// If missedExp would reach the next level the missed bar fills the rest of this one;
			// otherwise it is the difference, e.g. 0.6 now and 0.8 with missedExp gives 0.2.
			var missedProgr = ship.GetLevel() < ship.GetLevel(missedExp) ?
				1 - ship.GetLevelProgr() :
				ship.GetLevelProgr(missedExp) - ship.GetLevelProgr();

			SetProgress(displaingLvl, ship.GetLevelProgr(expChanging), missedProgr);

			if (expChanging < 0) {
				int lvl = ship.GetLevel();
				float progr = ship.GetLevelProgr();
				while (displaingLvl < lvl || _displaingProgr < progr) {
					// Each frame adds fixedDeltaTime / duration; at 0.02 and the default 4 that is
					// 0.005, or 200 frames per level, and reaching 1 wraps to 0 with a shine.
					var newProgr = _displaingProgr + Time.fixedDeltaTime / _levelProgressAnimationDuration;
					if (newProgr >= 1) {
						++displaingLvl;
						newProgr = 0;
						levelValueShine.StartAnimation();
					}
					SetProgress(newProgr, missedProgr);
					yield return null;
				}
				SetProgress(lvl, progr, missedProgr);
			}
			_animating = false;
			_animRoutine = null;
		}

		private void SetProgressBar(float progressWidth, float missedProgressWidth) {
			if (levelProgressBar == null) {
				return;
			}
			GUIUtils.ResetAnchor(levelProgressBar, levelProgressBar.leftAnchor.absolute,
				levelProgressBar.leftAnchor.absolute + (int)progressWidth,
				levelProgressBar.bottomAnchor.absolute,
				levelProgressBar.topAnchor.absolute);
			if (potentialLevelProgressBar == null) {
				return;
			}
			// Both bars together are held within range.y: 300 wide with 250 progress and 100
			// missed leaves 50.
			missedProgressWidth = Math.Min(missedProgressWidth, progressBarWidthRange.y - progressWidth);
			if (missedProgressWidth > 0) {
				GUIUtils.SetActive(true, potentialLevelProgressBar);
				GUIUtils.ResetAnchor(potentialLevelProgressBar, -1, (int)missedProgressWidth, 0, 0);
			}
			else {
				GUIUtils.SetActive(false, potentialLevelProgressBar);
			}
		}

		/// <summary>
		/// 0.996 rounds to 100 but shows 99 while the level is unfinished; values above 1 cap at
		/// 100.
		/// </summary>
		private static int RoundPercentageToInt(float percentage) {
			var p = Mathf.RoundToInt(percentage*100);
			if (p == 100 && percentage < 1) {
				return 99; // not 100 for interface's simplicity
			}
			return Math.Min(p, 100);
		}

		private void SetProgress(float progr, float missedProgr) {
			_displaingProgr = progr;
			var width = progr*progressBarWidthRange.y;
			var missedWidth = missedProgr*progressBarWidthRange.y;

			SetProgressBar(width, missedWidth);
			if (_levelProgressValue != null) {
				_levelProgressValue.text = RoundPercentageToInt(progr) + "%";
			}
		}

		private void SetProgress(int lvl, float progr, float missedProgr) {
			_levelValue.text = lvl.ToString();
			SetProgress(progr, missedProgr);
		}

		public void SetAnimationDuration(float value) {
			_levelProgressAnimationDuration = value;
		}
		
		public void SetLevelProgress(ShipId shipId, int expChanging = 0, int missedExp = 0) {
			if (Share.GarageScene == null) {
				return;
			}
			if (ShipId == shipId) {
				if (_animRoutine == null) {
					_animRoutine = Share.GarageScene.StartCoroutine(AnimateRoutine(expChanging, missedExp));
					// The routine runs synchronously to its first yield; if it already finished,
					// the handle would be stale, so it is cleared to let later calls start a new
					// one.
					if (!_animating) _animRoutine = null;
				}
			}
			else {
				ShipId = shipId;
				if (_animRoutine != null) {
					Share.GarageScene.StopCoroutine(_animRoutine);
				}
				_animRoutine = Share.GarageScene.StartCoroutine(AnimateRoutine(expChanging, missedExp));
				if (!_animating) _animRoutine = null;
			}
		}
	}
}

/*
 * Client-side base for a battle object. It wraps its model and team, keeps a local health value,
 * and mirrors that value to an attached HUD element. Make instantiates a prefab, then assigns the
 * model, team and layer before Unity calls Start, which is why Start can read Model.Hp. The HUD
 * element follows the object's lifecycle: it is shown on enable, disabled on disable, and
 * unregistered and destroyed on destroy or when it is replaced. Incoming damage lowers health and
 * may push a floating text to the HUD.
 */
using Common.Nexus;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Hud;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityClient.Controllers
{
	public abstract class GamePlayObject : MonoBehaviour, IWithTeam
	{
		private const float HudDamageDelay = 0.12f;

		public TorriRex.Model.Battle.BattleObject Model { get; private set; }
		public ObjectId Id { get { return Model.Id; } }
		public Team Team { get; private set; }
		public Transform CurrentTransform { get; private set; }
		public float Health
		{
			get { return _health; }
			private set
			{
				// Clamps to 0..Model.MaxHp, so with MaxHp 100 a value of 120 stores 100 and -5
				// stores 0; the model must already be set.
				_health = Mathf.Clamp(value, 0, Model.MaxHp);
				UpdateHudHealth();
			}
		}

		public bool Alive
		{
			get { return Model != null && Model.Alive; }
		}

		protected GameObject CurrentHudElement;
		private HudController _hudController;

		private float _health;

		public IMapElement CurrentMapElement { get; set; }

		protected virtual void Start()
		{
			CurrentTransform = transform;
			// Model must be assigned through SetObject before Start runs.
			Health = Model.Hp;
		}

		protected virtual void Update()
		{
			UpdateHudHealth();
		}

		protected virtual void OnEnable()
		{
			GUIUtils.SetActive(true, CurrentHudElement);
		}

		protected virtual void OnDisable()
		{
			if (_hudController)
				_hudController.Disable();
		}

		protected virtual void OnDestroy()
		{
			DestroyHud();
		}

		private void DestroyHud()
		{
            if (CurrentHudElement == null)
                return;

            // Removal from the scene GUI happens only while a game scene exists; the HUD object is
            // destroyed in either case.
            if (Share.GameScene)
            {
                Share.GameScene.Gui.RemoveHUD(_hudController);
            }

            Destroy(CurrentHudElement);
		}

		protected virtual void UpdateHudHealth()
		{
			if (_hudController)
				_hudController.UpdateHealth();
		}

		public void SetCurrentHudElement(GameObject hudObj)
		{
			// Any previous HUD element is unregistered and destroyed before it is replaced.
			DestroyHud();
			CurrentHudElement = hudObj;
			_hudController = hudObj.GetComponent<HudController>();
			// An inactive object leaves the HUD hidden here; OnEnable shows it later.
			if (gameObject.activeInHierarchy)
				GUIUtils.SetActive(true, CurrentHudElement);
		}

	    internal void SetActiveHud(bool state)
	    {
	        GUIUtils.SetActive(state, CurrentHudElement);
	    }

        public void SetTeam(Team teamToSet)
        {
            Team = teamToSet;
        }

        public virtual void DamageApplied(TorriRex.Model.Battle.HitInfo hit)
		{
			Health -= hit.Damage.Amount;
			if (CurrentHudElement)
			{
			    // Truncated and negated, so 12.7 damage gives -12. A crit gives "CRIT -12", and a
			    // non-crit 0 gives null, which adds no text.
			    var amount = -(int) hit.Damage.Amount;
                object hudString = hit.Damage.IsCrit ? ("CRIT " + amount) : (amount != 0 ? (object) amount : null);
			    var showHudText = false;
			    // Cannon hits show text except in the tutorial when the target is the local
			    // player. Grenade, laser and effect hits pass false. Any other type passes true.
			    switch (hit.Damage.Type)
			    {
			        case TorriRex.Model.Config.DamageType.Cannon:
			            // ReSharper disable ConditionIsAlwaysTrueOrFalse
			            showHudText = Share.CurrentBattle != null && Share.CurrentBattle.Me != null &&
			                          (Share.CurrentBattle.Scene != TorriRex.Model.Config.GameScene.Tutorial ||
                                       Id != Share.CurrentBattle.Me.Id);
			            // ReSharper restore ConditionIsAlwaysTrueOrFalse
			            break;
			        case TorriRex.Model.Config.DamageType.Grenade:
			        case TorriRex.Model.Config.DamageType.Laser:
			        case TorriRex.Model.Config.DamageType.Effect:
			            break;
			        default:
			            showHudText = true;
			            break;
			    }

                if (hudString != null)
			        CurrentHudElement.GetComponent<HUDText>().Add(hudString, Color.red, HudDamageDelay, showHudText);
			}
		}

		public void BarsChanged(float deltaHp, float deltaMp)
		{
			// Only healing is applied; negative hp deltas and the mp delta are ignored.
			if (deltaHp > 0)
				Health += deltaHp;
		}

		public void OnTargeting(bool state)
		{
			// A HUD element carrying a HudController must have been set first.
			_hudController.OnTargeting(state);
		}

		public abstract bool Enemy { get; }

		public abstract GameObject GetPlaceForName();

		public abstract void Shot(TorriRex.Model.Battle.ShotInfo info);
		public abstract void Death();
		public abstract void Position(TorriRex.Model.Battle.ObjectPosition pos);

		public virtual void DestroyThis()
		{
			Destroy(gameObject);
		}

		public virtual void ResetPosition()
		{
			if (CurrentMapElement != null)
				CurrentMapElement.Reposition();
		}

		public virtual void SetObject(TorriRex.Model.Battle.BattleObject obj)
		{
			Model = obj;
		}


		public static GamePlayObject Make(GameObject origin, Vector3 instPos, Quaternion instRot,
			TorriRex.Model.Battle.BattleObject battleObj, Team team)
		{
			var go = (GameObject) Instantiate(origin, instPos, instRot);
			var obj = go.GetComponent<GamePlayObject>();
			obj.SetObject(battleObj);
			obj.SetTeam(team);
			// The layer is picked by whether the team is hostile to the local player, by
			// converting one of two layer masks to a layer index.
			obj.gameObject.layer = LayersMasks.GetLayerNum(team.IsEnemyForPlayer() ? 32768 : 262144);
			return obj;
		}
	}
}

/*
 * Drives the garage top panel: three currency counters, the play, back and achievements buttons,
 * the premium widget and an awaiting-battle label, each laid out differently in the Angar,
 * UpgradeShip and ShipsTree states. Each frame a small state machine checks whether the
 * upgrade-ship and ships-tree panels are active and switches state to match. Entering a state runs
 * SetCurrentState, which looks up each entry's per-state params to show, hide and re-anchor it,
 * swaps the background and rebinds the back button. Counters read the user's wallet and can
 * animate toward a new balance through coroutines hosted on the garage scene object. Awake must
 * build the entries array and the FSM before Start enters the first state.
 */
namespace UnityClient.GUI_Scripts.Garage {
	
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	
	using UnityEngine;
	
	using Pathfinding.Serialization.JsonFx;
	
	using ArenaUtils = UnityClient.Utility.ArenaUtils;
	using BackgroundController = UnityClient.Drawing.BackgroundController;
	using Client = UnityClient.Managers.Client;
	using DevelopManager = UnityClient.Managers.DevelopManager;
	using SceneManager = UnityClient.Managers.GarageSceneManager;
	using StatManager = UnityClient.Managers.StatManager;
	using UIConfigs = CONFIG.GUIConfigs;
	using Types = TorriRex.Model.Types;
	using TimeUtils = Unity.Localization.TimeUtils;

	public class PlayerParametersPanel : MonoBehaviour
	{
		private enum AnchorType
		{
			Absolute,
			Complex
		}
		private enum ButtonType
		{
			Rating,
			Friends,
			FullScreen,
			Settings,
			Play,
			Back,
            Achieves
		}
		public enum PlayButtonState
		{
			Play,
		  Repair
		}
		#region FSM
		private enum StateID
		{
			NullStateID,
			Angar,
			UpgradeShip,
			ShipsTree
		}

		private enum Transition
		{
			NullTransition,
			ToAngarState,
			ToUpgradeShipState,
			ToShipsTreeState,
		}
		#endregion
		
		/// <summary>
		/// Base for every laid-out element: the root object that gets shown or hidden and the
		/// UIRect whose anchors the per-state params rewrite. A missing root object or anchor is
		/// logged instead of acted on.
		/// </summary>
		[Serializable] private class EntryBase
		{
			[Tooltip("Рутовый объект этого элемента")]
			[SerializeField] private GameObject _rootObj;
			[SerializeField] private UIRect _anchor;
			
			public GameObject rootObj { get { return _rootObj; } }
			
			public void SetActive(bool state) 
			{
				if (_rootObj)
				{
					GUIUtils.SetActive(state, _rootObj);
				}else
				{
					Debug.Log ("not set root Obj");
				}
				
			}
			
			/// <summary>
			/// Absolute variant: a single Vector4 goes to GUIUtils.ResetAnchor; used for
			/// AnchorType.Absolute params.
			/// </summary>
			public void Move(Vector4 anchorParams)
			{
				if (_anchor)
				{
					GUIUtils.ResetAnchor(_anchor, anchorParams);
				}else
				{
					Debug.Log("not set anchor for " + rootObj.name);
				}
			}
			
			/// <summary>
			/// Complex variant: passes both the absolute and the relative vectors; used for
			/// AnchorType.Complex params.
			/// </summary>
			public void Move(Vector4 anchorAbsoluteParams, Vector4 anchorRelativeParams)
			{
				if (_anchor)
				{
					GUIUtils.ResetAnchor(_anchor, anchorAbsoluteParams, anchorRelativeParams);
				}else
				{
					Debug.Log("not set anchor for " + rootObj.name);
				}
			}
			
			public void SetScale(Vector3 scale)
			{
				rootObj.transform.localScale = scale;
			}
		}
		/// <summary>
		/// Counter for one wallet currency. prevValue holds the number last shown, which animations
		/// start from. animateNow stops UpdateValue from overwriting the label while an animation
		/// is running.
		/// </summary>
		[Serializable] private class CurrencyEntry : EntryBase 
		{
			const char SEPARATOR = '\'';
			
			
			[SerializeField] private Types.Currency _currency;
			
			[SerializeField] private UISprite _substrate;
			[SerializeField] private UISprite _currencyBigImage;
			[SerializeField] private TMPro.TextMeshPro _label;
			
			
			private int prevValue;
			private Coroutine coroutine;
			private bool animateNow;
			
			
			public Types.Currency currency { get { return _currency; } }
			
			private int GetBallance(Types.Currency cur)
			{
				return Share.Client.User.Wallet[cur];
			}
			
			private void SetValue(int value)
			{
				// Groups thousands, then swaps commas for apostrophes: with a comma group
				// separator, 1234567 becomes "1,234,567" and then "1'234'567".
				_label.text = value.ToString("#,##0").Replace(',', SEPARATOR);
				prevValue = value;
			}
			
			/// <summary>
			/// Integer interpolation truncated by the cast: Lerp(100, 300, 0.5f) gives 200, and
			/// Lerp(0, 5, 0.5f) gives 2.
			/// </summary>
			private int Lerp(int from, int to, float t)
			{
				return (int) (from + (to-from) * t);
			}
			
			/// <summary>
			/// Steps the label from the value on screen toward targetValue over duration seconds,
			/// once per fixed update. Afterwards it clears animateNow and calls UpdateValue, so the
			/// label ends on the wallet balance at that moment, even if the balance changed during
			/// the animation.
			/// </summary>
			private IEnumerator AnimateText(int targetValue, float duration)
			{
				animateNow = true;
				float startTime = Time.time;
				int startValue = prevValue;
				while(Time.time - startTime < duration)
				{
					float progr = Mathf.Clamp01((Time.time - startTime) / duration);
					SetValue(Lerp(startValue, targetValue, progr));
					yield return new WaitForFixedUpdate();
				}
				animateNow = false;
				UpdateValue();
			}
			
			
			/// <summary>
			/// Skipped while an animation runs; the animation's final UpdateValue call catches up
			/// afterwards.
			/// </summary>
			public void UpdateValue() 
			{
				if (!animateNow)
				{
					SetValue(GetBallance(currency));
				}
			}
			
			public void SetStateImage(StateID state)
			{
				GUIUtils.SetActive(true, _currencyBigImage);
			}
			
			/// <summary>
			/// Stops any running animation before starting the next one, so two coroutines never
			/// write the same label. The new one starts from whatever number is on screen. The
			/// coroutine runs on the garage scene object, because this serialized entry is not a
			/// MonoBehaviour.
			/// </summary>
			public void AnimateUpdateValue(float duration)
			{
				if (coroutine != null) Share.GarageScene.StopCoroutine(coroutine);
				coroutine = Share.GarageScene.StartCoroutine(AnimateText(GetBallance(currency), duration));
			}
		}
		/// <summary>
		/// The type field picks the params array this button uses; only Play, Back and Achieves are
		/// mapped in StateObjParamsCollection.
		/// </summary>
		[Serializable] private class ButtonEntry : EntryBase 
		{
			[SerializeField] private ButtonType _type;
			
			public ButtonType type { get { return _type; } }
		}
		[Serializable] private class PremiumEntry : EntryBase 
		{
			[SerializeField] private PremiumAccountComponent _controller;

			public PremiumAccountComponent controller { get { return _controller; } }
		}
		[Serializable] private class AwaitingBattleComponent : EntryBase 
		{
			[SerializeField] private TMPro.TextMeshPro _label;
			
			public TMPro.TextMeshPro Label { get { return _label; } }
		}
		
		[SerializeField] private CurrencyEntry _goldEntry;
		[SerializeField] private CurrencyEntry _moneyEntry;
		[SerializeField] private CurrencyEntry _starsEntry;
		
		[SerializeField] private ButtonEntry _backButtonEntry;
		[SerializeField] private ButtonEntry _playButtonEntry;
        [SerializeField] private ButtonEntry _achievesButtonEntry;
		
		[SerializeField] private PremiumEntry premiumEntry;
		[SerializeField] private AwaitingBattleComponent _awaitBattleEntry;
		
		/// <summary>
		/// How one entry looks in one state: whether it is visible and, if it is, how its anchor is
		/// set.
		/// </summary>
		[Serializable]
		private class StateObjParams
		{
			[SerializeField] private StateID _stateID;
			[SerializeField] private bool _enable;
			
			[SerializeField] private AnchorType _anchorType;
			
			[SerializeField] private Vector4 _anchorAbsoluteParams;
			[SerializeField] private Vector4 _anchorRelativeParams;
			
			public StateID stateID { get { return _stateID; } }
			
			protected bool enable { get { return _enable; } }
			
			
			/// <summary>
			/// A disabled entry is only hidden and keeps its last anchor. An AnchorType outside the
			/// two handled cases throws ArgumentException.
			/// </summary>
			public virtual void SetState(EntryBase entry) 
			{
				entry.SetActive(_enable);
				if (_enable)
				{
					switch (_anchorType)
					{
					case AnchorType.Absolute:
						entry.Move(_anchorAbsoluteParams);
						break;
					case AnchorType.Complex:
						entry.Move(_anchorAbsoluteParams, _anchorRelativeParams);
						break;
					default:
						throw new ArgumentException();
					}
				}
			}
		}
		
		
		/// <summary>
		/// Per-entry arrays of StateObjParams, one element for each StateID the entry must support.
		/// </summary>
		[Serializable]
		private class StateObjParamsCollection
		{
			[SerializeField] private StateObjParams[] silverCurrencyParams;
			[SerializeField] private StateObjParams[] goldCurrencyParams;
			[SerializeField] private StateObjParams[] starsCurrencyParams;
			
			[SerializeField] private StateObjParams[] shopButtonParams;
			[SerializeField] private StateObjParams[] playButtonParams;
			[SerializeField] private StateObjParams[] backButtonParams;
			[SerializeField] private StateObjParams[] premiumComponentParams;
			[SerializeField] private StateObjParams[] _achievesButtonParams;
			[SerializeField] private StateObjParams[] _awaitingBattleComponentParams;
			
			/// <summary>
			/// Chooses the array by runtime type, checked in this order: currency, button, premium,
			/// awaiting-battle. Currency and button entries are split further by currency or button
			/// type, and unmapped values there throw. Any other entry type logs an error and
			/// returns null.
			/// </summary>
			private StateObjParams[] GetStateParams(EntryBase entry)
			{
				var curEntry = entry as CurrencyEntry;
				if (curEntry != null)
				{
					Types.Currency cur = curEntry.currency;
					switch (cur)
					{
					case Types.Currency.Gold:
						return goldCurrencyParams;
					case Types.Currency.Money:
						return silverCurrencyParams;
					case Types.Currency.Stars:
						return starsCurrencyParams;
					default:
						throw new ArgumentException();
					}
				}else
				{
					var buttonParam = entry as ButtonEntry;
					if (buttonParam != null)
					{
						ButtonType type = buttonParam.type;
						switch (type)
						{
						case ButtonType.Play:
							return playButtonParams;
						case ButtonType.Back:
							return backButtonParams;
						case ButtonType.Achieves:
							return _achievesButtonParams;
						default:
							Debug.LogErrorFormat("wrong button type: {0}", type);
							throw new ArgumentException();
						}
					}else
					{
						var premium = entry as PremiumEntry;
						if (premium != null)
						{
							return premiumComponentParams;
						}else {
							if(entry is AwaitingBattleComponent){
								return _awaitingBattleComponentParams;
							}
							} 
					}
				}
				Debug.LogError("unexpected entry Type of " + entry.rootObj.name);
				return null;
			}
			/// <summary>
			/// Linear search where the first element with a matching stateID wins, so later
			/// duplicates are ignored. When nothing matches, it logs an error and returns null.
			/// </summary>
			private StateObjParams GetStateParams(StateID stateID, EntryBase entry)
			{
				var sequence = GetStateParams(entry);
				for(int i = 0; i < sequence.Length; i++)
				{
					if (sequence[i].stateID == stateID) return sequence[i];
				}
				Debug.LogError("not found entry params for entry " + entry.rootObj.name + ", state " + stateID);
				return null;
			}
			
			/// <summary>
			/// Currency entries also get SetStateImage before their params are applied.
			/// </summary>
			public void SetState(StateID stateID, params EntryBase[] entries)
			{
				for(int i = 0; i < entries.Length; i++)
				{
					var param = GetStateParams(stateID, entries[i]);
					if (entries[i] is CurrencyEntry)
					{
						(entries[i] as CurrencyEntry).SetStateImage(stateID);
					}
					param.SetState(entries[i]);
				}
			}
		}
		
		
		/// <summary>
		/// Only the Angar state shows angarBG; UpgradeShip and ShipsTree show panelsBG instead.
		/// </summary>
		[Serializable]
		private class BackgroundController
		{
			[SerializeField] private GameObject angarBG;
			[SerializeField] private GameObject panelsBG;
			
			public void SetState(StateID state)
			{
				bool angar = state == StateID.Angar;
				GUIUtils.SetActive(angar, angarBG);
				GUIUtils.SetActive(!angar, panelsBG);
			}
		}
		
		[SerializeField] private StateObjParamsCollection stateParams;
		[SerializeField] private BackgroundController bgController;
		
		private const int repositionNum = 1;
		
		/// <summary>
		/// Typed FSM over the three PanelState subclasses below; Update feeds it the transition
		/// each state's Reason returns.
		/// </summary>
		private FSMSystem<PanelState, Transition, StateID> _fsm;
		
		public ActionButton playButton { get; private set; }
		
		private EntryBase[] entries;
		
		private ActionButton backButton;
		
		/// <summary>
		/// Remembers the last SetAwaitGame value, so the dots coroutine is started or stopped only
		/// when the value changes.
		/// </summary>
		private bool _awaitGame;
		
		private Coroutine _awaitGameLabelAnim;
		
		private void Awake()
		{
			Debug.LogErrorFormat("obsolete script PlayerParametersPanel is using");
			// Entries and the FSM are built here so that Start can enter the first state, since
			// SetCurrentState iterates this array.
			entries = new EntryBase[]{_backButtonEntry, _playButtonEntry, _achievesButtonEntry, _goldEntry, _moneyEntry, _starsEntry, premiumEntry, _awaitBattleEntry};
			InitFSM ();
			backButton = _backButtonEntry.rootObj.GetComponent<ActionButton>();
			playButton = _playButtonEntry.rootObj.GetComponent<ActionButton>();
		}
		
		
		private void Start()
		{
			// Applies the layout of the state the FSM starts in; other states apply theirs through
			// DoBeforeEntering.
			_fsm.CurrentState.DoBeforeEntering();
		}
		
		private void Update()
		{
			// Every frame: act, ask the current state which transition the open panels call for,
			// then hand that transition to the FSM.
			_fsm.CurrentState.Act(Time.deltaTime);
			Transition transition = _fsm.CurrentState.Reason();
			_fsm.PerformTransition(transition);
		}
		
		private void InitFSM()
		{
			_fsm = new FSMSystem<PanelState, Transition, StateID>();
			
			_fsm.AddStates(new AngarState(this), new UpgradeShipState(this), new ShipsTreeState(this));
		}
		
		/// <summary>
		/// Shared base for the three states. They choose transitions only from whether the
		/// upgrade-ship and ships-tree panels are active, and entering any state re-applies the
		/// panel layout through SetCurrentState.
		/// </summary>
		private abstract class PanelState : FSMState<Transition, StateID>
		{
			protected PlayerParametersPanel panel;
			
			
			protected bool shipsTreePanelOpened { get { return Share.GarageScene.shipsTree.gameObject.activeSelf; } }
			
			protected bool upgradeShipsPanelOpened { get { return Share.GarageScene.upgradeShipPanel.gameObject.activeSelf; } }
			
			
			protected virtual void InitTransitions()
			{
				
			}
			
			public override void DoBeforeEntering()
			{
				base.DoBeforeEntering();
				panel.SetCurrentState();
			}
			
			public override void Act(float dt)
			{
				
			}
		}
		
		private sealed class AngarState : PanelState
		{
			public AngarState(PlayerParametersPanel panel)
			{
				stateID = StateID.Angar;
				
				this.panel = panel;
				
				InitTransitions();
			}
			
			protected override void InitTransitions()
			{
				base.InitTransitions();
				AddTransition(Transition.ToUpgradeShipState, StateID.UpgradeShip);
				AddTransition(Transition.ToShipsTreeState, StateID.ShipsTree);
			}
			
			public override Transition Reason()
			{
				// The upgrade panel takes priority over the ships tree when both are active. With
				// neither open, the state stays as it is.
				return upgradeShipsPanelOpened ? Transition.ToUpgradeShipState : (shipsTreePanelOpened ? Transition.ToShipsTreeState : Transition.NullTransition);
			}
		}
		
		private sealed class UpgradeShipState : PanelState
		{
			public UpgradeShipState(PlayerParametersPanel panel)
			{
				stateID = StateID.UpgradeShip;
				
				this.panel = panel;
				
				InitTransitions();
			}
			
			protected override void InitTransitions()
			{
				base.InitTransitions();
				AddTransition(Transition.ToAngarState, StateID.Angar);
				AddTransition(Transition.ToShipsTreeState, StateID.ShipsTree);
			}
			
			public override Transition Reason()
			{
				// When the upgrade panel closes, this goes to ShipsTree if that panel is open and
				// to Angar otherwise. For example, the back button hides the upgrade panel, and on
				// the next frame this returns ToAngarState.
				return upgradeShipsPanelOpened ? Transition.NullTransition : (shipsTreePanelOpened ? Transition.ToShipsTreeState : Transition.ToAngarState);
			}
		}
		
		private sealed class ShipsTreeState : PanelState
		{
			public ShipsTreeState(PlayerParametersPanel panel)
			{
				stateID = StateID.ShipsTree;
				
				this.panel = panel;
				
				InitTransitions();
			}

			protected override void InitTransitions()
			{
				base.InitTransitions();
				AddTransition(Transition.ToAngarState, StateID.Angar);
				AddTransition(Transition.ToUpgradeShipState, StateID.UpgradeShip);
			}

            public override Transition Reason()
            {
                // Same priority as the other states: an open upgrade panel first, then the ships
                // tree, and Angar when neither is open.
                Transition transition = upgradeShipsPanelOpened ? Transition.ToUpgradeShipState : 
					(shipsTreePanelOpened ? Transition.NullTransition : Transition.ToAngarState);
				
				return transition;
            }
        }
		
		/// <summary>
		/// Layouts, background and back button all follow CurrentStateID. The parent UIPanel is
		/// refreshed afterwards so the anchor changes show.
		/// </summary>
		private void SetCurrentState()
		{
			stateParams.SetState(_fsm.CurrentStateID, entries);
			bgController.SetState(_fsm.CurrentStateID);
			SetBackButton(_fsm.CurrentStateID);
			GetComponentInParent<UIPanel>().Refresh();
		}
		
		/// <summary>
		/// In Angar the back button binding is left as it is. In the other two states the button
		/// hides the panel that defines the state, so Reason leaves that state on the next Update.
		/// NullStateID throws.
		/// </summary>
		private void SetBackButton(StateID state)
		{
			switch (state)
			{
			case StateID.Angar:
				{
					break;
				}
			case StateID.ShipsTree:
				begin_shipsTreeStateSetBack();
				break;
			case StateID.UpgradeShip:
				begin_upgradeShipStateSetBack();
				break;
			default:
				throw new ArgumentException();
			}
		}
		
		#region anon
		
		private void begin_upgradeShipStateSetBack()
		{
			backButton.SetButton(delegate()
			                     {
				GUIUtils.SetActive(false, Share.GarageScene.upgradeShipPanel);
			});
		}
		private void begin_shipsTreeStateSetBack()
		{
			backButton.SetButton(delegate()
			                     {
				GUIUtils.SetActive(false, Share.GarageScene.shipsTree);
			});
		}
		
		/// <summary>
		/// Confirm action for the nick prompt in PlayState: hides the avatar and opens the nick
		/// chooser.
		/// </summary>
		private void AvatarRequestNickConfirmAction()
		{
			Share.GarageScene.scenarioAvatar.Hide();
			GUIUtils.SetActive(true, Share.GarageScene.chooseNickPanel);
		}
		#endregion
		
		
		/// <summary>
		/// Currency labels that are in the middle of an animation ignore this call.
		/// </summary>
		public void UpdateLabels()
		{
			_goldEntry.UpdateValue();
			_moneyEntry.UpdateValue();
			_starsEntry.UpdateValue();
			UpdatePremiumComponent();
		}
		
		public void UpdatePremiumComponent()
		{
			premiumEntry.controller.UpdateComponent();
		}
		
		/// <summary>
		/// Binds the play button to PlayState or RepairState; any other value throws.
		/// </summary>
		public void SetPlayButtonState(PlayButtonState state)
		{
			switch (state)
			{
			case PlayButtonState.Play:
				playButton.SetButton(PlayState);
				break;
			case PlayButtonState.Repair:
				playButton.SetButton(RepairState);
				break;
			default:
				throw new ArgumentException();
			}
		}
		
		public void AnimateWallet(float duration)
		{
			_goldEntry.AnimateUpdateValue(duration);
			_moneyEntry.AnimateUpdateValue(duration);
			_starsEntry.AnimateUpdateValue(duration);
		}
		
		/// <summary>
		/// Uses a default animation length of 2 seconds.
		/// </summary>
		public void AnimateWallet()
		{
			AnimateWallet(2f);
		}
		
		/// <summary>
		/// Swaps the play button for the awaiting label only while in Angar. The label coroutine is
		/// started or stopped only when the flag actually changes, so repeated calls with the same
		/// value do no more than set visibility.
		/// </summary>
		public void SetAwaitGame(bool state)
		{
			if (_fsm.CurrentStateID == StateID.Angar)
			{
				GUIUtils.SetActive(state, _awaitBattleEntry.rootObj);
				GUIUtils.SetActive(!state, playButton);
			}
			
			if (_awaitGame != state)
			{
				_awaitGame = state;
				if (state)
				{
					_awaitBattleEntry.Label.text = Unity.Localization.LangUtils.Lang<string>("Entries.AwaitingBattle", string.Empty);
					_awaitGameLabelAnim = Share.GarageScene.StartCoroutine(AwaitGameLabelAnim());
				}else
				{
					Share.GarageScene.StopCoroutine(_awaitGameLabelAnim);
					_awaitGameLabelAnim = null;
				}
			}
		}
		
		/// <summary>
		/// Three outcomes. A pending restart blocks fighting. A valid nick logs the click and, if
		/// no fight is awaited yet, requests one and shows the awaiting panel. Otherwise the
		/// scenario avatar asks for a nick.
		/// </summary>
		public void PlayState()
		{
			if(Share.AwaitingRestart)
			{
				Share.GarageScene.NoFightingBeforeRestart();
			}
			else
			if (TorriRex.Model.User.IsValidNick(Share.Client.User.NickName))
			{
				StatManager.OnClickPlayButton(Share.Client.Rooms.AwaitingFight);
				
				if (!Share.Client.Rooms.AwaitingFight)
				{
					DevelopManager devManager = DevelopManager.Instance;
					// A nonzero DevelopManager.BaseRating replaces the user's rating: BaseRating 0
					// sends the user's own rating, while BaseRating 1500 sends 1500.
					Share.Client.Rooms.Fight(devManager.DebugFight, devManager.Bots, devManager.BaseRating != 0? devManager.BaseRating : Share.Client.User.Rating);
					
					GUIUtils.SetActive(true, Share.GarageScene.AwaitingGamePanel);
					
					Share.GarageScene.UpdateGUI();
				}
			}else
			{
				var avatar = Share.GarageScene.scenarioAvatar;
				avatar.Move(Tutorial.AvatarPosition.Left);
				avatar.SetText(Unity.Localization.Lang.Instance["BadNick.NickRequired"], true);
				avatar.SetConfirmAction(AvatarRequestNickConfirmAction);
			}
		}
		/// <summary>
		/// Opens the repair panel for the user's current ship; SetPanel hides it again if that ship
		/// is not broken.
		/// </summary>
		private void RepairState()
		{
			GUIUtils.SetActive(true, Share.GarageScene.repairShipPanel);
			Share.GarageScene.repairShipPanel.SetPanel(Share.Client.User.CurrentShipId);
		}
		/// <summary>
		/// Cycles the label through zero to three dots, one step per second. dotsCount goes 1, 2
		/// and 3, adding a dot each time, then reaches 4, which resets it to 0 with no dots. It
		/// runs until SetAwaitGame(false) stops it.
		/// </summary>
		private IEnumerator AwaitGameLabelAnim()
		{
			string dots = string.Empty;
			int dotsCount = 0;
			while(true)
			{
				_awaitBattleEntry.Label.text = Unity.Localization.LangUtils.Lang("Entries.AwaitingBattle", dots);
				yield return new WaitForSeconds(1.0f);
				if (++dotsCount > 3)
				{
					dotsCount = 0;
					dots = string.Empty;
				}else
				{
					dots += ".";
				}
			}
		}
		
		/// <summary>
		/// Returns null for any currency other than Gold, Money and Stars.
		/// </summary>
		private CurrencyEntry GetCurrencyEntry(Types.Currency cur)
		{
			switch (cur)
			{
			case Types.Currency.Gold:
				return _goldEntry;
			case Types.Currency.Money:
				return _moneyEntry;
				
			case Types.Currency.Stars:
				return _starsEntry;
			default:
				return null;
			}
		}
	}

}

/*
 * A scene component that exposes inspector-assigned templates and collections: both player
 * controllers, the selector, the audio listener, player and tower HUDs, abilities, effects, and a
 * gull template. UnityConfigs.UnityInstances reaches it through the current game scene.
 */
using UnityClient.Effects.Abilities;
using UnityClient.Effects.Abilities.Auras;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Configs
{
	internal class UnityInstancesConfig: MonoBehaviour
	{
		[SerializeField]
		private CurrentPlayerController _currentPlayer;
		[SerializeField]
		private AnotherPlayerController _anotherPlayer;
		[SerializeField]
		private Selecter _selecter;
		[SerializeField]
		private AudioListenerController _audioListener;
		/// <summary>
		/// Two HUD templates exist, one for players and one for towers, each exposed as a
		/// GameObject below.
		/// </summary>
		[SerializeField]
		private HudController _playerHud;
		[SerializeField]
		private HudController _towerHud;
		[SerializeField]
		private AbilitiesCollection _abilities;
		[SerializeField]
		private Effects.Abilities.EffectsCollection _effects;
		[SerializeField]
		private GameObject _gullTemplate;

		/// <summary>
		/// These getters return the referenced component's GameObject, so they fail if the field
		/// was left unassigned.
		/// </summary>
		public GameObject CurrentPlayerObj
		{
			get { return _currentPlayer.gameObject; }
		}

		public GameObject AnotherPlayerObj
		{
			get { return _anotherPlayer.gameObject; }
		}

		public GameObject SelecterObj
		{
			get { return _selecter.gameObject; }
		}

		public AudioListenerController AudioListener
		{
			get { return _audioListener; }
		}

		public GameObject PlayerHudObj
		{
			get { return _playerHud.gameObject; }
		}

		public GameObject TowerHudObj
		{
			get { return _towerHud.gameObject; }
		}

		public AbilitiesCollection Abilities
		{
			get { return _abilities; }
		}

		public Effects.Abilities.EffectsCollection Effects
		{
			get { return _effects; }
		}

		public GameObject GullTemplate
		{
			get { return _gullTemplate; }
		}
	}
}

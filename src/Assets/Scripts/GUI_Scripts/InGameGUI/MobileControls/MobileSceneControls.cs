/*
 * Holds the on-screen touch controls for a ship: two joysticks, a move toggle and two boost
 * buttons, some of them with a shine animation. On mobile, Awake shows the toggle and both boost
 * buttons and passes the user's current ship to both joysticks. Start then re-applies the widget
 * anchors and makes releasing the move joystick switch the toggle off. Update runs every frame on
 * any platform and forces the toggle off when the player is missing or low on energy.
 */
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using TorriRex.Model.Boat;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    internal class MobileSceneControls : MonoBehaviour
    {
        [SerializeField] private JoystickController _moveJoystick;
        [SerializeField] private JoystickController _attackJoystick;
        [SerializeField] private ToggleController _moveToggleButton;
        [SerializeField] private ShineAnimation _moveToggleShine;
        [SerializeField] private UIButton _leftBoostButton;
        [SerializeField] private ShineAnimation _leftBoostShine;
        [SerializeField] private UIButton _rightBoostButton;
        [SerializeField] private ShineAnimation _rightBoostShine;

        internal JoystickController MoveJoystick
        {
            get { return _moveJoystick; }
        }

        internal JoystickController AttackJoystick
        {
            get { return _attackJoystick; }
        }

        private static CurrentPlayerController CurrentPlayer
        {
            get { return CurrentPlayerController.Instance; }
        }

        internal ToggleController MoveToggle
        {
            get { return _moveToggleButton; }
        }

        internal ShineAnimation MoveToggleShine
        {
            get { return _moveToggleShine; }
        }

        internal UIButton LeftBoostButton
        {
            get { return _leftBoostButton; }
        }

        internal ShineAnimation LeftBoostShine
        {
            get { return _leftBoostShine; }
        }

        internal UIButton RightBoostButton
        {
            get { return _rightBoostButton; }
        }

        internal ShineAnimation RightBoostShine
        {
            get { return _rightBoostShine; }
        }

        /// <summary>
        /// True while either boost button is in the pressed state; one button is enough.
        /// </summary>
        internal bool BoostActive
        {
            get { return LeftBoostButton.state == UIButtonColor.State.Pressed || RightBoostButton.state == UIButtonColor.State.Pressed; }
        }

        private void Awake()
        {
            // Off mobile, both Awake and Start return here, so the controls keep whatever active
            // state the scene gives them.
            if (!DevelopManager.IsMobile)
                return;

            GUIUtils.SetActive(true, MoveToggle, LeftBoostButton, RightBoostButton);
            Setup(Share.Client.User.CurrentShip);
        }

        private void Start()
        {
            if (!DevelopManager.IsMobile)
                return;

            ResetAnchors();
            // A released move joystick always clears the toggle, whatever turned it on.
            _moveJoystick.OnRelease += () => { MoveToggle.SetState(false); };
        }

        private void Update()
        {
            CheckToggleState();
        }

        private void ResetAnchors()
        {
            MoveToggle.GetComponent<UIWidget>().ResetAndUpdateAnchors();
            LeftBoostButton.GetComponent<UIWidget>().ResetAndUpdateAnchors();
            RightBoostButton.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        }

        /// <summary>
        /// Can be called again with another ship: both joysticks take the new ship, then the
        /// anchors are recomputed.
        /// </summary>
        internal void Setup(Ship ship)
        {
            _moveJoystick.Setup(ship);
            _attackJoystick.Setup(ship);
            ResetAnchors();
        }

        /// <summary>
        /// Only ever turns the toggle off. With the toggle on: energy 4 and no forced acceleration
        /// turns it off, energy 4 with forced acceleration keeps it on, and energy 6 keeps it on.
        /// </summary>
        public void CheckToggleState()
        {
            if (MoveToggle.State)
            {
                if (CurrentPlayer == null || (CurrentPlayer.Energy <= 5f && !CurrentPlayer.IsForceAcceleration))
                {
                    MoveToggle.SetState(false);
                }
            }
        }
    }
}

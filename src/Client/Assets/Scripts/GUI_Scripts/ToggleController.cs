/*
 * Two-state toggle that shows one sprite for on and another for off. A click flips the state,
 * calls OnChange with the new state, and then fires the inspector event. When _disableAllowed is
 * false, clicking while on changes nothing and skips OnChange, but _onClick still fires.
 */
using System;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    class ToggleController : MonoBehaviour
    {
        [SerializeField]
        private UISprite enableModSprite;
        [SerializeField]
        private UISprite disableModSprite;
        [SerializeField]
        private UnityEngine.Events.UnityEvent _onClick;
        [SerializeField]
        private bool _startState;
        
        /// Callback on state change with param new state
        public Action<bool> OnChange;
        [SerializeField, Tooltip("Не обрабатывать нажатие, если состояние уже активно")]
        private bool _disableAllowed = true;

        public bool State { get; private set; }

        private void Awake()
        {
            // The starting state is applied without calling OnChange.
            SetState(_startState);
        }

        private void ChangeState()
        {
            if (!_disableAllowed && State)
            {
                return;
            }

            SetState(!State);

            if (OnChange != null)
            {
                OnChange(State);
            }
        }

        private void OnClick()
        {            
            ChangeState();
            _onClick.Invoke();
        }

        /// <summary>
        /// Setting the state from code does not call OnChange; only clicks do.
        /// </summary>
        public virtual void SetState(bool state)
        {
            GUIUtils.SetActive(state, enableModSprite); GUIUtils.SetActive(!state, disableModSprite);
            State = state;
        }
    }
}

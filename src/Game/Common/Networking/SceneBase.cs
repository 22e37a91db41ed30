/*
 * Base class for scenes that enter and leave a scene stack, owning a lazily created root
 * GameObject, a list of layer GameObjects and the current input state. Activation toggles the root
 * and layers and runs the subclass Init once, on the first activation. Touches go to the current
 * IInputState, which a subclass creates on a Began touch and which is dropped when it returns
 * false. Closing and the back button go through DoCloseAction, which the owner of the scene must
 * set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Unity.GameEngine
{
    public abstract class SceneBase
    {
        private bool _active;
        private GameObject _root;
        private bool _inited;
        private readonly string _name;
        public Action<SceneBase> DoCloseAction;
        protected abstract void Init();
        protected abstract IInputState CreateInputState(Touch touch);
        private readonly List<GameObject> _layers = new List<GameObject>();


        protected SceneBase(string name, BackingSceneMode backing)
        {
            _name = name;
            BackingStyle = backing;
            OnStack = false;
        }

        public BackingSceneMode BackingStyle { get; private set; }
        public IInputState InputState { get; private set; }

        public bool Active
        {
            get { return _active; }
            // Only a real change calls OnActivated or OnDeactivated, so setting the same value
            // twice does nothing.
            internal set
            {
                if (_active != value)
                {
                    _active = value;
                    if (value)
                    {
                        OnActivated();
                    }
                    else
                    {
                        OnDeactivated();
                    }
                }
            }
        }

        public bool OnStack { get; private set; }

        public GameObject Root
        {
            get
            {
                if (_root == null)
                {
                    _root = new GameObject(_name);
                    // The root starts in the scene's current active state, so a root created
                    // before activation stays hidden until OnActivated.
                    _root.SetActive(Active);
                }
                return _root;
            }
        }

        public virtual void Update()
        {
            if (InputState != null)
            {
                InputState.Update();
            }
        }

        public virtual void Scroll(float scroll)
        {
        }

        public void OnTouch(Touch touch)
        {
            // Input states are created only on a Began touch, so Moved or Ended touches that
            // arrive with no state are dropped.
            if (InputState == null && touch.Phase == TouchPhase.Began)
            {
                InputState = CreateInputState(touch);
            }
            // A state that returns false has finished, and the next Began touch creates a fresh
            // one.
            if (InputState != null && !InputState.OnTouch(touch))
            {
                InputState = null;
            }
        }

        public void Close()
        {
            if (DoCloseAction != null)
            {
                DoCloseAction.Invoke(this);
            }
            else
            {
                Debug.LogError("DoCloseAction is null for " + this);
            }
        }


        /// <summary>
        /// Replaces the current input state directly, as InputStateSwitcher does when handing over,
        /// and returns the same value.
        /// </summary>
        public IInputState SetInputState(IInputState value)
        {
            InputState = value;
            return value;
        }

        protected virtual void OnActivated()
        {
            if (_root != null)
            {
                _root.SetActive(true);
            }
            ActivateLayers(true);
            // Init runs after the layers are activated and only on the first activation, so later
            // reactivations do not repeat setup.
            if (!_inited)
            {
                Init();
                _inited = true;
            }
        }

        protected virtual void OnDeactivated()
        {
            if (_root != null)
            {
                _root.SetActive(false);
            }

            ActivateLayers(false);
        }

        /// <summary>
        /// Layers are told first and the subclass hook runs after them, the reverse of
        /// EnterSceneStack. Both methods clear the input state, so no gesture carries across a
        /// stack change.
        /// </summary>
        internal void ExitSceneStack()
        {
            OnStack = false;
            foreach (var layer in _layers)
            {
                var ui = layer.GetComponent<UiLayerBase>();
                if (ui != null)
                {
                    ui.ExitSceneStack();
                }
            }
            OnExitSceneStack();
            InputState = null;
        }

        internal void EnterSceneStack()
        {
            InputState = null;
            OnStack = true;
            OnEnterSceneStack();
            foreach (var layer in _layers)
            {
                var ui = layer.GetComponent<UiLayerBase>();
                if (ui != null)
                {
                    ui.EnterSceneStack();
                }
            }
        }

        protected virtual void OnExitSceneStack()
        {
        }

        protected virtual void OnEnterSceneStack()
        {
        }

        public void RegisterLayer(GameObject layer)
        {
            // Duplicates are ignored, and a newly added layer is switched to match the scene's
            // active state.
            if (!_layers.Contains(layer))
            {
                layer.SetActive(Active);
                _layers.Add(layer);
            }
        }

        /// <summary>
        /// Registers the layer's GameObject and then tells the layer which scene owns it, even if
        /// the object was already registered.
        /// </summary>
        public void RegisterLayer(UiLayerBase layer)
        {
            RegisterLayer(layer.gameObject);
            layer.AddedToScene(this);
        }

        protected GameObject CreateSubGameObject(string name, GameObject parent = null)
        {
            var child = new GameObject(name);
            if (parent == null)
                parent = Root;
            // Passing false keeps the child's local transform values instead of preserving its
            // world position.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        public TLayer InstantiateLayer<TLayer>(UiLayerManager uiLayerManager, [Optional, DefaultParameterValue(LayerUiMode.Base)] LayerUiMode mode)
            where TLayer : UiLayerBase
        {
            var layer = uiLayerManager.InstantiateLayer<TLayer>(mode);
            RegisterLayer(layer);
            return layer;
        }

        protected void ActivateLayers(bool value)
        {
            foreach (var layer in _layers)
            {
                var ui = layer.GetComponent<UiLayerBase>();
                if (ui != null)
                {
                    // On activation, UiLayerBase layers decide their own visibility through
                    // OnSceneActivated; on deactivation they are forced inactive. Plain
                    // GameObjects are simply toggled.
                    if (value)
                    {
                        ui.OnSceneActivated();
                    }
                    else
                    {
                        ui.Active = false;
                    }
                }
                else
                {
                    layer.SetActive(value);
                }
            }
        }

        internal void OnBackButton()
        {
            BackButtonPressed();
        }

        protected virtual void BackButtonPressed()
        {
            Close();
        }
    }
}

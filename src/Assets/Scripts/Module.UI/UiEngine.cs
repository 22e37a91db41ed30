/*
 * Owns the UI subsystems (the scene stack, an input controller bound to it, a deferred action
 * queue and the layer manager) and ticks them once per Update.
 */
using System;
using Common.Nexus;

// ReSharper disable once CheckNamespace
namespace Unity.GameEngine
{
    public class UiEngine
    {
        readonly InputController _input;
        readonly ActionQueue _queue;
        readonly Scenes _scenes;
        readonly UiLayerManager _layerManager;

        public UiEngine(LogMaker.Factory logFactory, UiCanvas rootCanvas, GetUiLayerPrefabByName getUiLayerPrefabByName, bool fakeTouches)
        {
            _scenes = new Scenes();
            _input = new InputController(_scenes, fakeTouches);
            _queue = new ActionQueue(logFactory, false);
            _layerManager = new UiLayerManager(this, rootCanvas, getUiLayerPrefabByName);
            // Takes the first Canvas found on the root canvas object or its children.
            UiCanvas = rootCanvas.GetComponentInChildren<UnityEngine.Canvas>();
        }

        public Scenes Scenes { get { return _scenes; } }

        public UiLayerManager LayerManager { get { return _layerManager; } }

        public UnityEngine.Canvas UiCanvas { get; private set; }

        public event Action OnUpdate;


        public void Update()
        {
            // Queued actions run first, so actions enqueued later in this call by input, scene
            // updates or OnUpdate handlers wait for the next Update; OnUpdate subscribers run
            // last.
            _queue.Process();
            _input.Update();
            _scenes.Update();
            if (OnUpdate != null)
                OnUpdate.Invoke();
        }

        public DateTime LastAction()
        {
            return _input.LastAction;
        }

        public void Enqueue(Action action)
        {
            _queue.Add(action);
        }

        public void Enqueue(Action action, TimeSpan delay)
        {
            _queue.Add(action, delay);
        }
    }
}

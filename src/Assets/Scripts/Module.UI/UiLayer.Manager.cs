/*
 * Creates UI layers from named prefabs and parents them under one of the root canvas's four layer
 * transforms, chosen by LayerUiMode. InstantiateLayer loads and instantiates a prefab and hands it
 * to AddLayer, which also applies the shared UiLayer value; CreateEmptyLayer builds a stretched
 * empty layer the same way.
 */
using System;
using UnityEngine;

namespace Unity.GameEngine
{
    public class UiLayerManager
    {
        /// <summary>
        /// Unity layer index given to the root object of each added layer; 0 leaves the object's
        /// layer as it is.
        /// </summary>
        static public int UiLayer;

        readonly GetUiLayerPrefabByName _getUiLayerPrefabByName;

        public UiLayerManager(UiEngine engine, UiCanvas rootCanvas, GetUiLayerPrefabByName getUiLayerPrefabByName)
        {
            // Without a canvas it logs an error and looks for a scene object named Canvas that
            // carries a UiCanvas component, throwing if none is found.
            if (rootCanvas == null)
            {
                Debug.LogError("Undefined root canvas");
                rootCanvas = FindCanvas();
                if (rootCanvas == null)
                    throw new Exception("Undefined Canvas");
                
            }

            RootCanvas = rootCanvas;
            _getUiLayerPrefabByName = getUiLayerPrefabByName;
        }

        public UiCanvas RootCanvas { get; private set; }

        public TLayer InstantiateLayer<TLayer>(LayerUiMode mode) where TLayer : MonoBehaviour
        {
            // The prefab is looked up by the component type's simple name, and GetComponent
            // searches only the instance's root object, returning null if the component sits
            // elsewhere.
            var typeName = typeof (TLayer).Name;
            var go = InstantiateLayer(typeName, mode);
            return go.GetComponent<TLayer>();
        }

        public GameObject InstantiateLayer(string prefabLayerName, LayerUiMode mode)
        {
            var prefab = _getUiLayerPrefabByName(prefabLayerName);
            if (prefab == null)
                throw new Exception("Undefined prefab " + prefabLayerName);
            var created = UnityEngine.Object.Instantiate(prefab);
            AddLayer(created, mode);
            return created;
        }

        public void AddLayer(GameObject layer, LayerUiMode mode)
        {
            var layerRect = layer.transform as RectTransform;
            // A layer created without a RectTransform gets one, so it can be parented and
            // stretched inside the canvas.
            if (layerRect == null)
                layerRect = layer.AddComponent<RectTransform>();

            RectTransform rtParent;
            switch (mode)
            {
                case LayerUiMode.Background:
                    rtParent = RootCanvas.BackgroundLayer;
                    break;
                case LayerUiMode.Base:
                    rtParent = RootCanvas.BaseUiLayer;
                    break;
                case LayerUiMode.Popup:
                    rtParent = RootCanvas.PopupLayer;
                    break;
                case LayerUiMode.Topmost:
                    rtParent = RootCanvas.TopmostLayer;
                    break;
                default:
                    throw new Exception("Undefined layer mode=" + mode);
            }
            layerRect.SetParent(rtParent, false);
            if (UiLayer != 0)
                layer.gameObject.layer = UiLayer;
        }

        public GameObject CreateEmptyLayer(string gameObjectName, LayerUiMode mode)
        {
            var go = new GameObject(gameObjectName);
            AddLayer(go, mode);
            var rect = go.transform as RectTransform;
            // Anchors at 0 and 1 with zero offsets make the layer fill its parent exactly.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            return go;
        }


        static UiCanvas FindCanvas()
        {
            var obj = GameObject.Find("Canvas");
            if (obj != null)
                return obj.GetComponent<UiCanvas>();
            return null;
        }
    }
}

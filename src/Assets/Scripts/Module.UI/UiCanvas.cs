/*
 * Holds the four parent transforms under which UiLayerManager.AddLayer places layers, chosen by
 * LayerUiMode.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Unity.GameEngine
{
    public class UiCanvas : MonoBehaviour
    {
        public RectTransform BackgroundLayer;
        public RectTransform BaseUiLayer;
        public RectTransform PopupLayer;
        public RectTransform TopmostLayer;
    }
}

/*
 * A scene built around a single UI layer of type TLayer, which is created and registered at
 * construction. It creates no input state, so its touches are ignored, and the back button goes to
 * the layer instead of closing the scene.
 */
using System.Runtime.InteropServices;

namespace Unity.GameEngine
{
    public class LayeredScene<TLayer> : SceneBase where TLayer : UiLayerBase
    {
        public readonly TLayer Layer;

        public LayeredScene(UiLayerManager manager, string name, [Optional, DefaultParameterValue(BackingSceneMode.Transparent)] BackingSceneMode backing, [Optional, DefaultParameterValue(LayerUiMode.Base)] LayerUiMode mode) : base(name, backing)
        {
            Layer = InstantiateLayer<TLayer>(manager, mode);
        }

        protected override void Init() { }
        protected override IInputState CreateInputState(Touch touch) { return null; }

        protected override void BackButtonPressed()
        {
            Layer.OnBackButtonPressed();
        }
    }

}

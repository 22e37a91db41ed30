/*
 * The contract for a UI layer: a name, an active flag and a per-frame Update, a delegate that
 * finds a layer's prefab by name, and the stacking modes.
 */
namespace Unity.GameEngine
{
   using UnityEngine;

   public interface IUiLayer {
      string Name { get; }
      bool Active { get; set; }
      void Update();
   }

   /// <summary>
   /// Given a prefab name, returns the GameObject prefab for that UI layer.
   /// </summary>
   public delegate UnityEngine.GameObject GetUiLayerPrefabByName(string uiLayerPrefabName);

   /// <summary>
   /// Background, Base, Popup and Topmost are listed from bottom to top.
   /// </summary>
   public enum LayerUiMode {
      Background,
      Base,
      Popup,
      Topmost
   }
}

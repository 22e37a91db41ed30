/*
 * A component that owns a root GameObject and the model under it, and can say whether that model
 * is visible.
 */
namespace Unity.Utils {
   using UnityEngine;

   public interface I3DModelComponent {
      GameObject Root { get; }
      GameObject Model { get; }
      bool ModelVisible();
   }
}

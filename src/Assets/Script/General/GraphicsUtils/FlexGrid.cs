/*
 * Picks which side of a flex grid is derived from the other, or none.
 */
namespace Unity.Utils
{
   using UnityEngine;
   public enum FlexGridFitter {
      None,
      HeightControlsWidth,
      WidthControlsHeight
   }
}

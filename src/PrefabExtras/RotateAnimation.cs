/*
 * Rotation behaviours that can be toggled through enabled, and a variant with an extra-speed
 * switch.
 */
namespace Unity.Utils.Animations
{
   using UnityEngine;
   using TMPro;

   public interface IRotateBehaviour {
      bool enabled { get; set; }
   }

   public interface IExtraSpeedRotateBehaviour : IRotateBehaviour {
      bool ExtraSpeed { get; set; }
   }
}

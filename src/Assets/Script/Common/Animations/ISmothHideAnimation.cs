/*
 * An animation that hides something smoothly. Done reports when the hide has finished.
 */
namespace Unity.Utils.Animations {
   public interface ISmothHideAnimation {
      bool Done { get; }
      void Hide();
   }
}

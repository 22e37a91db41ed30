/*
 * An object kept in a UI cache. It is hidden when put back and reinitialised before it is used
 * again.
 */
namespace Unity.Utils
{
   public interface IUiCacheable {
      void Hide();
      void Reinit();
   }
}

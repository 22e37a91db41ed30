namespace Unity.Utils
{
   /// <summary>A part that a Container holds; the sub-interfaces say what the container may do with it.</summary>
   public interface IComponent {
   }

   /// <summary>
   /// Only components implementing this expose Destroy; IComponent itself has no members.
   /// </summary>
   public interface IDestroyableComponent : IComponent {
      void Destroy();
   }

   public interface IUpdatableComponent : IComponent {
      void Update();
   }
}

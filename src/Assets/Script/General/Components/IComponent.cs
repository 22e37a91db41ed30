namespace Unity.Utils
{
   public interface IDestroyableComponent : IComponent {
      void Destroy();
   }

   public interface IUpdatableComponent : IComponent {
      void Update();
   }
}

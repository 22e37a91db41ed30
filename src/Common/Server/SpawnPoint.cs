/*
 * A spawn point's position and rotation, marked with the Dto attribute.
 */
namespace TorriRex.Model.Config
{
   using global::Common.Geometry;
   using global::Common.Nexus;

   [Dto]
   public struct SpawnPoint {
      public Vector3Net Position;
      public QuaternionNet Rotation;
   }
}

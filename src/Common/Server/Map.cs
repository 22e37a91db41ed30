/*
 * Links a geometry segment to the obstacle it belongs to by an int index.
 */
namespace TorriRex.Model.Config
{
   internal struct SegmentObstacle {
      public Segment Segment;
      public int Obstacle;
   }
}

/*
 * Declares two requests about an object named by an int kind and an ObjectId.
 */
using Common.Nexus;

namespace Common.Net.RPC {
public interface IInformer
{
  void GetInfo(int kind, ObjectId id);
  void Profile(int kind, ObjectId id);
}
}

/*
 * Client-side stub for the garage room: each method serializes its arguments into the writer from
 * ThisThread.Writer() and passes it to the invoker with this proxy's object id, returning nothing.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using Common.Nexus;
using Common.Net;

namespace TorriRex.Common.Net.RPC {
public sealed class GarageRoomProxy: IGarageRoom
{
  private IVoidInvoker _invoker;
  private ObjectId _id;
  public GarageRoomProxy(IVoidInvoker invoker, ObjectId id) 
  {
    _invoker = invoker;
    _id = id;
  }
  
  public static GarageRoomProxy Instantiate(IVoidInvoker invoker, ObjectId id)
  {
    return new GarageRoomProxy(invoker, id);
  }

  
  public void JoinByScene(GameScene scene, int bots, int baseRating)
  {
    var data = ThisThread.Writer();
    // Only the low byte of the scene is sent, which matches the byte cast ReadJoinRoomData applies
    // to scenes.
    data.Write7BitEncodedInt((int)(byte)scene);
    data.Write7BitEncodedInt(bots);
    data.Write7BitEncodedInt(baseRating);
    _invoker.Invoke(1, 2, _id, data);
  }

  public void Fight()
  {
    var data = ThisThread.Writer();
    // Nothing is written, so only the first Invoke argument tells Fight (2) apart from CancelFight
    // (3).
    _invoker.Invoke(2, 2, _id, data);
  }

  public void CancelFight()
  {
    var data = ThisThread.Writer();
    _invoker.Invoke(3, 2, _id, data);
  }


}
}

/*
 * Client-side IInformer stub: both methods write kind as a 7-bit int followed by the object id,
 * then hand the writer to the invoker together with this proxy's _id.
 */
using TorriRex.Model;
using Common.Nexus;

namespace Common.Net.RPC {
public sealed class InformerProxy: IInformer
{
  private IVoidInvoker _invoker;
  private ObjectId _id;
  public InformerProxy(IVoidInvoker invoker, ObjectId id) 
  {
    _invoker = invoker;
    _id = id;
  }
  
  public static InformerProxy Instantiate(IVoidInvoker invoker, ObjectId id)
  {
    return new InformerProxy(invoker, id);
  }

  
  public void GetInfo(int kind, ObjectId id)
  {
    var data = ThisThread.Writer();
    data.Write7BitEncodedInt(kind);
    ObjectIdUtils.WriteObjectId(data, id);
    _invoker.Invoke(1, 6, _id, data);
  }

  public void Profile(int kind, ObjectId id)
  {
    var data = ThisThread.Writer();
    data.Write7BitEncodedInt(kind);
    ObjectIdUtils.WriteObjectId(data, id);
    // Same payload layout as GetInfo; only the first Invoke argument differs, 2 instead of 1.
    _invoker.Invoke(2, 6, _id, data);
  }


}
}

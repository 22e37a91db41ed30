/*
 * Forwards each Info call to two IInformerEvents targets, first _pipe1 and then _pipe2, passing
 * the same arguments and the same byte array instance. If _pipe1 throws, _pipe2 is not called.
 */
using TorriRex.Model;
using Common.Nexus;
using Common.Net;

namespace TorriRex.Common.Net.RPC {
public sealed class InformerEventsTee: IInformerEventsBase, IInformerEvents
{
  private IInformerEvents _pipe1;
  private IInformerEvents _pipe2;
  public InformerEventsTee(IInformerEvents pipe1, IInformerEvents pipe2) 
  {
    _pipe1 = pipe1;
    _pipe2 = pipe2;
  }
  
  public static InformerEventsTee Instantiate(IInformerEvents pipe1, IInformerEvents pipe2)
  {
    return new InformerEventsTee(pipe1, pipe2);
  }

  
  public void Info(int kind, ObjectId id, byte[] data)
  {
    _pipe1.Info(kind, id, data);
    _pipe2.Info(kind, id, data);
  }


}
}

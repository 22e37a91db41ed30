/*
 * Dispatches informer events on the receiving side. ObjectCommand uses the command number as an
 * index into a static routing table and calls the matching static router. That router decodes the
 * arguments from the ByteReader, invokes the IInformerEvents implementation and reports the
 * outcome to the reply waiter. Only command 1 has a route, to Info.
 */
using System;
using TorriRex.Model;
using Common.Nexus;
using Common.Net;

namespace TorriRex.Common.Net.RPC {
public sealed class InformerEventsHandler: ICommandHandler
{
  private IInformerEvents _impl;
  private ILogger _log;
  public InformerEventsHandler(IInformerEvents impl, ILogger log) 
  {
    _impl = impl;
    _log = log;
  }
  public delegate void RouterType(IInformerEvents iface, ILogger log, IReplyWaiter waiter, ByteReader data);
  private static RouterType[] RoutingTable = CreateRouting();

  public static InformerEventsHandler Instantiate(IInformerEvents impl, ILogger log)
  {
    return new InformerEventsHandler(impl, log);
  }
  
  private static void Info(IInformerEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
  {
    try {
      int kind;
      ObjectId id;
      byte[] data;
      kind = data__.Read7BitEncodedInt();
      id = ObjectIdUtils.ReadObjectId(data__);
      data = ByteReaderUtils.ReadBytesWithLen(data__);
      impl__.Info(kind, id, data);
      // Success is reported with a null result. An InvokationException passes its own result code
      // and message to the waiter, while any other exception is logged as an error and reported as
      // Unexpected.
      waiter__.Processed(null);
    } catch (InvokationException e) {
      log__.Info<InvokationException>("Info failed: {0}", e);
      waiter__.Failed(e.Result, e.Message);
    } catch (Exception e) {
      log__.Error(e, "Info failure");
      waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
    }
  }
  private static RouterType[] CreateRouting()
  {
    return new RouterType[] {
      null,
      Info,
    };
  }

  public void ObjectCommand(IReplyWaiter waiter, int command, ByteReader data)
  {
    // Command 0 lands on the null slot and throws NullReferenceException, and a command below 0 or
    // above 1 throws IndexOutOfRangeException. Both happen outside Info's try block, so no Failed
    // reply is sent from here.
    RoutingTable[command](_impl, _log, waiter, data);
  }

}
}

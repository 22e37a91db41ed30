/*
 * Adds no members of its own, so its contract is exactly IInformerEventsBase.
 */
using Common.Net;

namespace TorriRex.Common.Net.RPC {
public interface IInformerEvents: IInformerEventsBase
{
}
}

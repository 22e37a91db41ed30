/*
 * Records each IInformerEvents.Info call as a text line added to the supplied feed: the interface
 * and method name, an optional bracketed object id, then the arguments in parentheses.
 */
using System.Collections.Generic;
using System.Text;
using TorriRex.Model;
using Common.Nexus;
using Common.Net;

namespace TorriRex.Common.Net.RPC {
public sealed class InformerEventsLogger: IInformerEventsBase, IInformerEvents
{
  private ICollection<string> _feed;
  private ObjectId _id;
  public InformerEventsLogger(ICollection<string> feed, ObjectId id) 
  {
    _feed = feed;
    _id = id;
  }
  
  /// <summary>
  /// Leaves _id at its default value, so the bracketed part appears only if that default does not
  /// report Empty.
  /// </summary>
  public InformerEventsLogger(ICollection<string> feed) 
  {
    _feed = feed;
  }
  
  public static InformerEventsLogger Instantiate(ICollection<string> feed, ObjectId id)
  {
    return new InformerEventsLogger(feed, id);
  }
  
  public static InformerEventsLogger Instantiate(ICollection<string> feed)
  {
    return new InformerEventsLogger(feed);
  }

  
  public void Info(int kind, ObjectId id, byte[] data)
  {
    var sb = new StringBuilder();
    sb.Append("IInformerEvents.Info");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(kind);
    sb.Append(", ");
    sb.Append(id);
    sb.Append(", ");
    // StringBuilder.Append on a byte array goes through ToString, so the line shows the array's
    // type name rather than its bytes.
    sb.Append(data);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }


}
}

/*
 * Logs IInformer calls as text lines added to the supplied feed: the interface and method name,
 * the object id in brackets when _id does not report Empty, then kind and id in parentheses. For
 * example, GetInfo(3, x) on a logger whose _id reports Empty adds "IInformer.GetInfo(3, " followed
 * by the text of x and ")".
 */
using System.Collections.Generic;
using System.Text;
using TorriRex.Model;
using Common.Nexus;

namespace Common.Net.RPC {
public sealed class InformerLogger: IInformer
{
  private ICollection<string> _feed;
  private ObjectId _id;
  public InformerLogger(ICollection<string> feed, ObjectId id) 
  {
    _feed = feed;
    _id = id;
  }
  
  /// <summary>
  /// Leaves _id at its default value, so the bracketed part depends on whether that default reports
  /// Empty.
  /// </summary>
  public InformerLogger(ICollection<string> feed) 
  {
    _feed = feed;
  }
  
  public static InformerLogger Instantiate(ICollection<string> feed, ObjectId id)
  {
    return new InformerLogger(feed, id);
  }
  
  public static InformerLogger Instantiate(ICollection<string> feed)
  {
    return new InformerLogger(feed);
  }

  
  public void GetInfo(int kind, ObjectId id)
  {
    var sb = new StringBuilder();
    sb.Append("IInformer.GetInfo");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(kind);
    sb.Append(", ");
    sb.Append(id);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void Profile(int kind, ObjectId id)
  {
    var sb = new StringBuilder();
    sb.Append("IInformer.Profile");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(kind);
    sb.Append(", ");
    sb.Append(id);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }


}
}

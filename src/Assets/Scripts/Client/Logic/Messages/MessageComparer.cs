/*
 * Orders messages by time, then by Id to break ties, through one shared stateless instance.
 */
using Model.Messages;
using System.Collections.Generic;

namespace Client.Net {
  internal class MessageComparer : IComparer<Message> {
    public static readonly MessageComparer Instance = new MessageComparer();

    public int Compare(Message x, Message y) {
      int res = x.Time.CompareTo(y.Time);
      return res != 0 ? res : x.Id.CompareTo(y.Id);
    }
  }
}

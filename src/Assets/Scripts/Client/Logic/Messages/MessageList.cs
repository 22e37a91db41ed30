/*
 * Keeps received chat messages sorted by MessageComparer, drops the first item once the count
 * passes the capacity, and raises New for each message added.
 */
using System;
using System.Collections.Generic;
using Model.Messages;

namespace Client.Net {
  /// <summary>The chat messages received, in time order, the oldest dropped past the capacity.</summary>
  public class MessageList {
    private readonly List<Message> _items = new List<Message>();
    private readonly int _capacity;

    public event Action<Message> New;

    public MessageList(int capacity) {
      _capacity = capacity;
    }

    public IList<Message> Items {
      get { return _items; }
    }

    public void Add(Message message) {
      // When no equal item exists, BinarySearch returns the complement of the insertion point;
      // ~index turns it back, which keeps the order.
      var index = _items.BinarySearch(message, MessageComparer.Instance);
      _items.Insert(index < 0 ? ~index : index, message);
      if (_items.Count > _capacity) _items.RemoveAt(0);
      if (New != null) New(message);
    }
  }
}

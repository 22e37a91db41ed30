using System;
using System.Collections.Generic;
using Common.Net.RPC;
using Common.Nexus;

namespace Client.Net {
  /// <summary>
  /// The known infos of one kind of object (kind 1: users). A missing one is asked from the server once
  /// (IInformer.GetInfo); the answer arrives as IInformerEvents.Info and is stored by Upsert.
  /// </summary>
  public class KindCache<TInfo> where TInfo : class, new() {
    private readonly ILogger _log;
    private readonly IInformer _server;
    private readonly Func<ByteReader, TInfo> _read;
    private readonly Dictionary<ObjectId, TInfo> _infos = new Dictionary<ObjectId, TInfo>();
    private readonly HashSet<ObjectId> _requested = new HashSet<ObjectId>();

    public readonly int Kind;
    public event Action<ObjectId, TInfo> Updated;

    public KindCache(LogMaker.Factory logFactory, IInformer server, int kind, Func<ByteReader, TInfo> read) {
      _log = LogMaker.GetClassLogger(logFactory, typeof(KindCache<TInfo>));
      _server = server;
      Kind = kind;
      _read = read;
    }

    public bool Has(ObjectId id, bool fetch) {
      if (_infos.ContainsKey(id)) return true;
      if (fetch) Fetch(id);
      return false;
    }

    /// <summary>The stored info, or (until the server answers) a blank one.</summary>
    public TInfo Get(ObjectId id, bool fetch) {
      TInfo info;
      if (_infos.TryGetValue(id, out info)) return info;
      if (fetch) Fetch(id);
      return new TInfo();
    }

    public void Upsert(ObjectId id, byte[] data) {
      var info = _read(ThisThread.Reader(data));
      _infos[id] = info;
      _requested.Remove(id);
      _log.Debug("Upsert({0})", id);
      if (Updated != null) Updated(id, info);
    }

    private void Fetch(ObjectId id) {
      if (_requested.Add(id)) _server.GetInfo(Kind, id);
    }
  }
}

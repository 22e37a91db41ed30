using System;
using Common.Nexus;
using Model.Types;

namespace Client.Net {
  /// <summary>Public info about other objects (users' nicks), fetched from the server on demand.</summary>
  public interface IInfoService {
    event Action<FullObjectId, IObjectInfo> Updated;
    bool Has(FullObjectId id, bool fetch);
    FullObjectId MakeUser(ObjectId id);
  }
}

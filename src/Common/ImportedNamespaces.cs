// Namespaces that the game's files import (using lines kept as they are) but from which they
// use nothing that is missing: everything those files name is declared elsewhere. Declared here
// so that the using lines resolve.
//   Common.Nexus.LogServer   - UserSerialization.cs
//   Common.Errors            - Common/Server/Ships.cs
//   TorriRex.Model.Meghuman  - TorriRex/Model/Ships.cs, UserJournal.cs
//   TorriRex.Model.Server    - Economy/Wallet.cs
//   Client.Core              - SkyAssets/.../ClientBattle.cs
//   UnityEngine.Rendering    - MeshGen_-_Utilities/InstantiateMeshReadable.cs (the engine stand-in has no type there)
namespace Common.Nexus.LogServer { }
namespace Common.Errors { }
namespace TorriRex.Model.Meghuman { }
namespace TorriRex.Model.Server { }
namespace Client.Core { }
namespace UnityEngine.Rendering { }

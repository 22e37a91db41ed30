// Namespaces that battle files import (using lines kept as they are) but from which they use nothing that is
// missing: everything those files name is declared elsewhere. Declared here so that the using lines resolve.
//   UnityClient.Effects.Controller.Debuff, UnityClient.Objects, UnityClient.Structs - GameSceneManager
//   TorriRex.Model.Player, UnityClient.UI                     - BotBase
//   UnityClient.Map                                           - Laser4Controller, LaserLauncher
//   TorriRex.Model.Context                                    - LaserLauncher
//   TorriRex.Model.Configs                                    - AOEAbility
//   UnityClient.Effects.ControllersEffects                    - BlasterHit
//   TorriRex.Physics                                          - ParticlesController
//   TorriRex.Game.Bonus                                       - BonusGeometry
//   UnityClient.SceneServices                                 - Selecter
//   UnityClient.GUI_Scripts.Game                              - RoomManager
//   TorriRex.Model.Config.ShipItem (alias)                    - CannonController
//   TorriRex.Protocol.AvatarService, UnityClient.Animations.Characters - PlayerShipEffects
//   UnityClient.Animations, UnityClient.Management.Resources, TorriRex.Model.Exceptions - PlayerShipGuns
//   UnityClient.Network.Users                                 - DevelopAddExp
//   TorriRex.Model.Messaging, UnityClient.Extensions, TorriRex.Model.Battle.Weapon (alias),
//   UnityClient.Network.Players                               - TestManager
//   UnityClient.Helpers                                       - AchieveTabController
//   Assets.Scripts.Network                                    - BundlesTest
//   UnityClient.Cameras                                       - PlayerShipAbilities
//   TorriRex.Models, TorriRex.Model.Config.Logic              - CombatResources
namespace UnityClient.Effects.Controller.Debuff { }
namespace UnityClient.Objects { }
namespace UnityClient.Structs { }
namespace TorriRex.Model.Player { }
namespace UnityClient.UI { }
namespace UnityClient.Map { }
namespace TorriRex.Model.Context { }
namespace TorriRex.Model.Configs { }
namespace UnityClient.Effects.ControllersEffects { }
namespace TorriRex.Physics { }
namespace TorriRex.Game.Bonus { }
namespace UnityClient.SceneServices { }
namespace UnityClient.GUI_Scripts.Game { }
namespace TorriRex.Model.Config.ShipItem { }
namespace TorriRex.Protocol.AvatarService { }
namespace UnityClient.Animations.Characters { }
namespace UnityClient.Management.Resources { }
namespace TorriRex.Model.Exceptions { }
namespace UnityClient.Network.Users { }
namespace TorriRex.Model.Messaging { }
namespace UnityClient.Extensions { }
namespace TorriRex.Model.Battle.Weapon { }
namespace UnityClient.Network.Players { }
namespace UnityClient.Helpers { }
namespace Assets.Scripts.Network { }
namespace UnityClient.Cameras { }
namespace TorriRex.Models { }
namespace TorriRex.Model.Config.Logic { }

// Namespaces that garage files import (using lines kept as they are) but from which they use nothing that is
// missing: everything those files name is declared elsewhere. Declared here so that the using lines resolve.
//   NetworkPacket.RoomPacket, TorriRex.Model.Stat, UnityClient.GUI_Scripts.Animal - GarageSceneManager
//   SharedLibrary                                                 - GarageSceneGui
//   Module.Log                                                    - ChooseNickPanel, EnterConfirmationCodePanel
//   Unity.Linq                                                    - StandaloneTopGaragePanel
//   UnityClient.GUI_Scripts.Tooltip                               - UpgradeShipPanel2
//   UnityClient.GUI_Scripts.User_Interface.MainMenu_Scripts       - SelectLevelSceneManager
//   UnityClient.GUI_Scripts.BackLight                             - RectInterfaceBacklighter
//   TorriRex.Model.Config.Extensions                              - AchievementEntry, AchievesPanel
//   TorriRex.Model.DB                                             - GUIUtils
//   TorriRex.Model.Game, TorriRex.Model.Message.ClientGateway     - MobileShipPanel
//   Logic.Weapons                                                 - PanelWeaponRechargeScript
//   UnityClient.Lobby.Friends, UnityClient.Multiplayer.Battles,
//   UnityClient.Photon                                            - FriendEntry
namespace NetworkPacket.RoomPacket { }
namespace TorriRex.Model.Stat { }
namespace UnityClient.GUI_Scripts.Animal { }
namespace SharedLibrary { }
namespace Module.Log { }
namespace Unity.Linq { }
namespace UnityClient.GUI_Scripts.Tooltip { }
namespace UnityClient.GUI_Scripts.User_Interface.MainMenu_Scripts { }
namespace UnityClient.GUI_Scripts.BackLight { }
namespace TorriRex.Model.Config.Extensions { }
namespace TorriRex.Model.DB { }
namespace TorriRex.Model.Game { }
namespace TorriRex.Model.Message.ClientGateway { }
namespace Logic.Weapons { }
namespace UnityClient.Lobby.Friends { }
namespace UnityClient.Multiplayer.Battles { }
namespace UnityClient.Photon { }

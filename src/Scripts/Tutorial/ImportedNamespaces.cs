// Namespaces that the tutorial files import (using lines kept as they are) but from which they use
// nothing that is missing: everything those files name is declared elsewhere. Declared here so that
// the using lines resolve.
//   UnityClient.GUI_Scripts.Scenarios    - the tutorial states under Assets/Scripts/Tutorial/States, PresentPremiumState
//   TorriRex.Extensions                  - the tutorial states under Scripts/Tutorial/States
//   Base, GUI_Scripts,
//   UnityClient.Tutorial.ManagerDoers    - TutorialStateBase
//   UnityClient.DataManagers,
//   UnityClient.Models.ComplexModels     - TutorialHelicopter1, TutorialBoss
//   UnityClient.ModelComponents.Bonuses  - DDBonusExplainState
//   TorriRex.Model.Network,
//   TorriRex.Model.Battle.Packet,
//   UnityClient.Schemes                  - TutorialSceneManager
namespace UnityClient.GUI_Scripts.Scenarios { }
namespace TorriRex.Extensions { }
namespace Base { }
namespace GUI_Scripts { }
namespace UnityClient.Tutorial.ManagerDoers { }
namespace UnityClient.DataManagers { }
namespace UnityClient.Models.ComplexModels { }
namespace UnityClient.ModelComponents.Bonuses { }
namespace TorriRex.Model.Network { }
namespace TorriRex.Model.Battle.Packet { }
namespace UnityClient.Schemes { }

// Namespaces that the start-path files import (GameManager, DevelopManager, LoadLevelManager, ArenaUtils, AtlasesConfig,
// AudioConfig, UnityConfigsUtils) but whose types are not part of this script folder: nothing here uses a type from
// them, so they are declared empty to keep those using lines valid.
namespace Common.Models { }
namespace UnityClient.Audio { }
namespace UnityClient.GUI_Scripts.Tutor { }
namespace UnityClient.GUI_Scripts.SimpleScripts { }
namespace UnityClient.GUI_Scripts.SoundScripts { }
namespace TorriRex.ServerImpl.Database { }
namespace Assets.StaticData { }
namespace TorriRex.Client.Utility { }
namespace TorriRex.Model.Match { }
namespace UnityClient.MatchScripts { }
namespace TorriRex.Share.Utility { }
namespace TorriRex.Share.Types { }
namespace UnityClient.Effects.Abilities.Projectile { }
namespace UnityClient.ClientApplication { }

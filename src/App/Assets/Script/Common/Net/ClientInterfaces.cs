namespace TorriRex.Common.Net
{
   using global::Common.Geometry;
   using global::Common.Nexus;
   using TorriRex.Model;
   using TorriRex.Model.Battle;
   using TorriRex.Model.Boat;
   using TorriRex.Model.Config;
   using TorriRex.Model.Types;
}

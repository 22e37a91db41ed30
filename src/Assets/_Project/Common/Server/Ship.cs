namespace TorriRex.Model.Boat
{
   using global::Common.Nexus;
   using Config;
   using TorriRex.Model.Battle;
}

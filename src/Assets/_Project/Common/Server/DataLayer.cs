namespace TorriRex.Model
{
   using Boat;
   using Config;
   using Types;
   using global::Common.Nexus;

}

namespace TorriRex.Model
{
   using global::Common.Nexus;
}

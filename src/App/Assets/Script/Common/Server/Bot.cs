namespace TorriRex.Model.Config
{
   using global::Common.Geometry;
   using global::Common.Nexus;
}

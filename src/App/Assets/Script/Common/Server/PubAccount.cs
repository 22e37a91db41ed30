namespace TorriRex.Common.Net
{
   using global::Common.Nexus;
   using TorriRex.Model;
   using TorriRex.Model.Config;
   using TorriRex.Model.Types;

}

namespace TorriRex.Model.Boat
{
   using TorriRex.Common.Net;
   using TorriRex.Model.Config;
}

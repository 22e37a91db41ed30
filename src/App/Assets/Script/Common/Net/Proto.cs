namespace TorriRex.Common.Net
{
   using global::Common.Utils;
   using TorriRex.Model.Config;
}

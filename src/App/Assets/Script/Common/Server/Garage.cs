namespace TorriRex.Model
{
   using TorriRex.Model.Boat;
   using TorriRex.Model.Config;
}

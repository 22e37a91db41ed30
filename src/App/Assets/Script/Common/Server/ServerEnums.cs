namespace TorriRex.Model.Config
{
   using Dto = global::Common.Nexus.DtoAttribute;
}

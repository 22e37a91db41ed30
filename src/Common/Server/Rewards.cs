namespace TorriRex.Model.Config
{
}

// Types that the garage panels (ShipDamagedPanel, PlayerParametersPanel) name in their alias lines
// (UIEntry/UIConfigs, BackgroundController, Client). No file calls a member of them.

namespace CONFIG
{
    /// <summary>The GUI settings group the panels alias as UIConfigs/UIEntry.</summary>
    public static class GUIConfigs
    {
    }
}

namespace UnityClient.Drawing
{
    /// <summary>The background drawer the panels alias as BackgroundController.</summary>
    public class BackgroundController
    {
    }
}

namespace UnityClient.Managers
{
    /// <summary>The client the panels alias as Client (the network client itself is Share.Client).</summary>
    public static class Client
    {
    }
}

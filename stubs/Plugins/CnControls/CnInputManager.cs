// Stand-in for CnControls' CnInputManager: CurrentPlayerController imports its namespace (CnControls) and calls
// nothing from it, so the class is empty; it is here so that the namespace exists.
namespace CnControls
{
    public static class CnInputManager
    {
    }
}

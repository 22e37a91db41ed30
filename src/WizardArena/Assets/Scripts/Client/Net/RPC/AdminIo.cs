/*
 * Fans admin commands out to two IAdmin targets, so a single call reaches both.
 */
using TorriRex.Model;

namespace TorriRex.Common.Net.RPC
{
  public sealed class AdminIo
  {
  }
  /// <summary>
  /// Each method forwards the same arguments to pipe1 first, then to pipe2. If pipe1 throws, pipe2
  /// is not called for that command.
  /// </summary>
  public sealed class AdminTee : IAdmin
  {
    private IAdmin _pipe1;
    private IAdmin _pipe2;
    public AdminTee(IAdmin pipe1, IAdmin pipe2)
    {
      _pipe1 = pipe1;
      _pipe2 = pipe2;
    }

    /// <summary>
    /// Static factory with the same effect as calling the constructor.
    /// </summary>
    public static AdminTee Instantiate( IAdmin pipe1, IAdmin pipe2 )
    {
      return new AdminTee( pipe1, pipe2 );
    }
    
    public void SetModerationWeight(int value)
    {
      _pipe1.SetModerationWeight(value);
      _pipe2.SetModerationWeight(value);
    }
    public void ForceAddMoney(global::TorriRex.Model.Types.Cost cost)
    {
      _pipe1.ForceAddMoney(cost);
      _pipe2.ForceAddMoney(cost);
    }

    public void ForceAddExp(global::TorriRex.Model.Config.ShipId shipId)
    {
      _pipe1.ForceAddExp(shipId);
      _pipe2.ForceAddExp(shipId);
    }

    public void ForceAddShip(global::TorriRex.Model.Boat.Ship ship)
    {
      _pipe1.ForceAddShip(ship);
      _pipe2.ForceAddShip(ship);
    }

    public void RestartTutorial()
    {
      _pipe1.RestartTutorial();
      _pipe2.RestartTutorial();
    }

    public void ForceBuyAndUpgradeAllShips()
    {
      _pipe1.ForceBuyAndUpgradeAllShips();
      _pipe2.ForceBuyAndUpgradeAllShips();
    }
  }
}

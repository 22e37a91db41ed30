/*
 * Static entry points for finishing the tutorial and for damage dealt between ships; neither
 * method changes any state.
 */
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model.Achieves
{
    public static class AchieveCalc
    {
        public static void FinishTutorial(User user)
        {
        }

        public static void DamageMade(Ship who, Ship whom, int damage)
        {
        }
    }
}

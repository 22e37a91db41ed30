/*
 * Tutorial progress from Welcome to Ended, in declaration order.
 */
namespace TorriRex.Model
{
   public enum TutorialState {
      Welcome,
      TutorialMap,
      UpgradeShip,
      Exam,
      Complete,
      Ended
   }
}

/*
 * The client's top-level game modes, such as the garage, a single game, constant games,
 * deathmatch, a private room and the tutorial.
 */
namespace UnityClient
{
   public enum GameState {
      Garage,
      SingleGame,
      WaitingConstantGame,
      ConstantGame,
      EndConstantGame,
      LoadingDeathmatch,
      Deathmatch,
      EndDeathmatch,
      PrivateRoom,
      Tutorial,
   }
}

/*
 * On click, exits the room when a battle is current, then switches to the garage state either way.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    class MultiplayerExitScript : MonoBehaviour
    {
        void OnClick()
        {
            if (Share.CurrentBattle != null)
            {
                Share.Client.Rooms.Exit();
            }

            Share.SetCurrentState(GameState.Garage);
        }
    }
}

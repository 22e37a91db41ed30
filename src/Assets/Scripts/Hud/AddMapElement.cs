/*
 * On Start, registers its GameObject with the game scene's radar icon manager under the chosen
 * type.
 */
using UnityEngine;

namespace UnityClient.Hud
{
    public class AddMapElement : MonoBehaviour
    {

        public RadarTypeElement typeE;
        public void Start()
        {

            Share.GameScene.Gui.RadarIconsManager.AddIcon(gameObject, typeE);
        }
    }
}

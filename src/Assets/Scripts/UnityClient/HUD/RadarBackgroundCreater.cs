using UnityClient.PlayerScripts;
using UnityEngine;

namespace UnityClient.Hud
{
    /// <summary>
    /// Holds settings for rendering a level radar background. The object deactivates itself on
    /// Awake.
    /// </summary>
    public class RadarBackgroundCreater : MonoBehaviour
    {
        private const string DefaultSavePath = "Assets\\Sources\\Textures\\RadarLevels";


        public Camera LevelRadarCamera;

            //Камера карты уровня Тут надо выставить необходимые параметры
        public RadarIconsManager RadarIconsManager;
        public UITexture RadarBackgroundImage;
        public int TextureSize = 256;
            //Разрешение "карты". Всегда квадрат. 
        public int CullingMaskLevel = (1 << 14) | (1 << 16);
        public int CullingMaskArea = 256;
        public Color BackgroundColor;
        public Color ObjectsColor;
        public Color OutsideColor;
        //необходимые цвета для рендера карты. Вссе остальное рендериться невидимой черной половой тряпкой.

        public void Awake()
        {
            // Deactivated as soon as it loads, so it does nothing in a running scene unless
            // something activates it.
            gameObject.SetActive(false);
        }
    }
}

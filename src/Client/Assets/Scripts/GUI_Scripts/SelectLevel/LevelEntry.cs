/*
 * A selectable map tile. Awake sets its localised title from the serialized level. Clicks and
 * double clicks go to the SelectLevelSceneManager given by SetSceneManager, which also supplies
 * the background colours when SetSelectionState turns the shine on or off. SetSceneManager must
 * run before any click or selection change.
 */
using TorriRex.Model;
using UnityClient.Configs;
using UnityClient.Extensions;
using UnityClient.GUI_Scripts.Animation;
using UnityEngine;
using Unity.Localization;

namespace UnityClient.GUI_Scripts.SelectLevel
{
    class LevelEntry : MonoBehaviour
    {
        private const float SELECTED_SIZE = 1.2f;
        private const string RANDOM_SCENE_CONFIG_KEY = "RandomMap";
        private const string LILIES_SCENE_CONFIG_KEY = "LevelLilies";
        private const string VILLAGE_SCENE_CONFIG_KEY = "LevelVillage";
        private const string VOLCANO_SCENE_CONFIG_KEY = "LevelVolcano";
        private const string FACTORY_SCENE_CONFIG_KEY = "LevelFactory";

        [SerializeField]
        private MultiplayerLevels level;
        [SerializeField]
        private UISprite descriptionBG;
        [SerializeField]
        private ShineAnimation shine;

        [SerializeField]
        private UILabel mapTitle;

        /// <summary>
        /// Null until SetSceneManager runs. HandleClick, HandleDoubleClick and SetSelectionState
        /// all call into it.
        /// </summary>
        private SelectLevelSceneManager sceneManager;

        void Awake()
        {
            SetTitle();
        }

        void Start ()
        {
		
        }

        void HandleClick()
        {
            sceneManager.SetSelectedLevel(level);
        }

        void HandleDoubleClick()
        {
            sceneManager.StartPlay();
        }

        private string TitleText(MultiplayerLevels level)
        {
            // Maps the five known levels to their localisation keys. Any other value, such as
            // None, logs an error and shows "unknown".
            switch (level)
            {
                case MultiplayerLevels.Random:
                    return LangUtils.Lang("MainGarageMenu.RandomMap");
                case MultiplayerLevels.Factory:
                    return LangUtils.Lang("RegionMenu.LevelFactory");
                case MultiplayerLevels.Lilies:
                    return LangUtils.Lang("RegionMenu.LevelLilies");
                case MultiplayerLevels.Village:
                    return LangUtils.Lang("RegionMenu.LevelVillage");
                case MultiplayerLevels.Volcano:
                    return LangUtils.Lang("RegionMenu.LevelVolcano");
                default:
                    Debug.LogError("unexpected level for title: " + level);
                    return "unknown";
            }
        }

        private void SetTitle()
        {
            mapTitle.text = TitleText(level);
        }

        public MultiplayerLevels Level()
        {
            return level;
        }

        public void SetSceneManager(SelectLevelSceneManager sceneManager)
        {
            this.sceneManager = sceneManager;
        }

        public void SetSelectionState(bool isSelected)
        {
            if (isSelected)
            {
                shine.StartAnimation();
                descriptionBG.color = sceneManager.SelectedLevelColor();
            }
            else
            {
                shine.StopAnimation();
                descriptionBG.color = sceneManager.UnselectedLevelColor();
            }
        }
    }
}

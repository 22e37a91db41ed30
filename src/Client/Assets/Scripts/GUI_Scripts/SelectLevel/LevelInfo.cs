/*
 * Shows details for the chosen map. SetLevel with None hides the description, the play button and
 * every screenshot. Any other level shows them, activates only that map's screenshots, writes a
 * short description and sets the play button's scene. Awake must run first, since SetScreenshots
 * uses the UIPanel and UIGrid it caches from draggablePanelObj.
 */
using UnityClient.Configs;
using System.Collections.Generic;
using UnityClient.Extensions;
using UnityEngine;

namespace UnityClient.GUI_Scripts.SelectLevel
{
    class LevelInfo : MonoBehaviour
    {
        [SerializeField]
        private GameObject draggablePanelObj;
        [SerializeField]
        private GameObject[] volcanoScreenshots;
        [SerializeField]
        private GameObject[] liliesScreenshots;
        [SerializeField]
        private GameObject[] villageScreenshots;
        [SerializeField]
        private GameObject[] factoryScreenshots;
        [SerializeField]
        private UILabel descriptionLabel;
        [SerializeField]
        private StartDeathmatchScript playButton;

        private UIPanel screenshotsUIPanel;
        private UIGrid gridController;

        void Awake ()
        {
            // Both components are read from draggablePanelObj and used to re-lay out the
            // screenshots after their active states change.
            screenshotsUIPanel = draggablePanelObj.GetComponent<UIPanel>();
            gridController = draggablePanelObj.GetComponent<UIGrid>();
        }

        private void SetInfoActive(bool state)
        {
            // Screenshots are hidden whatever the state; SetLevel then shows the right set through
            // SetScreenshots.
            HideAllScreenshots();
            GUIUtils.SetActive(state, descriptionLabel);
            GUIUtils.SetActive(state, playButton);
        }

        private void SetActiveElements(IEnumerable<GameObject> objs, bool state)
        {
            foreach (var obj in objs)
            {
                NGUITools.SetActive(obj, state);
            }
        }

        private void HideAllScreenshots()
        {
            SetActiveElements(volcanoScreenshots, false);
            SetActiveElements(liliesScreenshots, false);
            SetActiveElements(villageScreenshots, false);
            SetActiveElements(factoryScreenshots, false);
        }

        private void SetScreenshots(MultiplayerLevels gameScene)
        {
            HideAllScreenshots();
            switch (gameScene)
            {
                case MultiplayerLevels.Volcano:
                    SetActiveElements(volcanoScreenshots, true);
                    break;
                case MultiplayerLevels.Lilies:
                    SetActiveElements(liliesScreenshots, true);
                    break;
                case MultiplayerLevels.Village:
                    SetActiveElements(villageScreenshots, true);
                    break;
                case MultiplayerLevels.Factory:
                    SetActiveElements(factoryScreenshots, true);
                    break;
                // Random has no screenshots, so all stay hidden.
                default:
                    break;
            }

            // Repositioning comes after the activation changes so the grid reflects them. The
            // panel is then refreshed to redraw.
            gridController.Reposition();
            screenshotsUIPanel.Refresh();
        }

        private string GetLevelDescription(MultiplayerLevels gameScene)
        {
            // Builds the text from the enum name, e.g. Village gives "info: Village".
            return "info: " + gameScene;
        }

        private TorriRex.Model.Config.GameScene GetGameScene(MultiplayerLevels gameScene)
        {
            switch (gameScene)
            {
                case MultiplayerLevels.Random:
                    return TorriRex.Model.Config.GameScene.Random;
                case MultiplayerLevels.Volcano:
                    return TorriRex.Model.Config.GameScene.Volcano;
                case MultiplayerLevels.Lilies:
                    return TorriRex.Model.Config.GameScene.Lilies;
                case MultiplayerLevels.Village:
                    return TorriRex.Model.Config.GameScene.Village;
                case MultiplayerLevels.Factory:
                    return TorriRex.Model.Config.GameScene.Factory;
                default:
                    // Values outside the five maps, such as None, throw here. SetLevel never
                    // passes None.
                    throw new System.ArgumentException();

            }   
        }

        /// <summary>
        /// For example, SetLevel(Village) hides all screenshots and shows the label and button,
        /// then shows the village screenshots. It sets the text to "info: Village" and the play
        /// button's scene to Village.
        /// </summary>
        public void SetLevel(MultiplayerLevels gameScene)
        {
            if (gameScene == MultiplayerLevels.None)
            {
                SetInfoActive(false);
            }
            else
            {
                SetInfoActive(true);
                SetScreenshots(gameScene);
                descriptionLabel.text = GetLevelDescription(gameScene);
                playButton.gameScene = GetGameScene(gameScene);
            }
        }
    }
}

/*
 * On OnClick, records the configured scene with LoadLevelManager.SetSceneToLoad. GameScene.Random
 * is refused and logged with the active scene name and the object name instead.
 */
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.Other_Scripts
{
    public class LoadLevelOnClick : MonoBehaviour
    {
        public GameScene scene;

        private void OnClick()
        {
            if (scene != GameScene.Random)
                LoadLevelManager.SetSceneToLoad(scene);
            else
                Debug.LogErrorFormat("try to load random level, Scene: {0}, Obj: {1}", SceneManager.GetActiveScene().name, gameObject.name);
        }
    }
}

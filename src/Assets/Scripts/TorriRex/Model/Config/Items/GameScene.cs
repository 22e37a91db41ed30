/*
 * Extension helpers for GameScene: the name of the scene to load, and whether a scene is one of
 * the four battle maps.
 */
namespace TorriRex.Model.Config
{
    public static class GameSceneUtils
    {
        /// <summary>
        /// Garage is the only scene whose name depends on isMobile; any scene not listed, such as
        /// Random, gives null.
        /// </summary>
        public static string Name(this GameScene scene, bool isMobile)
        {
            switch (scene)
            {
                case GameScene.Volcano: return "VolcanoScene";
                case GameScene.Tutorial: return "TutorialScene";
                case GameScene.Garage: return isMobile ? "MobileGarageScene" : "GarageScene";
                case GameScene.Lilies: return "LiliesScene";
                case GameScene.Village: return "VillageScene";
                case GameScene.Factory: return "FactoryScene";
            }
            return null;
        }

        /// <summary>
        /// The same four scenes that Map.Multiplayer treats as multiplayer.
        /// </summary>
        public static bool IsGameScene(this GameScene scene)
        {
            return scene == GameScene.Factory
                || scene == GameScene.Lilies
                || scene == GameScene.Village
                || scene == GameScene.Volcano;
        }
    }
}

/*
 * Holds the Unity scene names as string constants.
 */
namespace TorriRex.Model.Config
{
   /// <summary>
   /// C# constants are copied into the code that uses them when it is compiled. Changing a value
   /// therefore needs every caller rebuilt, and the value must match the scene's name in the build.
   /// </summary>
   public static class SceneNames {
      public const string StartScene = "StartScene";
      public const string LoadingScene = "LoadingScene";
      public const string GarageScene = "GarageScene";
      public const string MobileGarageScene = "MobileGarageScene";
      public const string TutorialScene = "TutorialScene";

      public const string VillageScene = "VillageScene";
      public const string LiliesScene = "LiliesScene";
      public const string VolcanoScene = "VolcanoScene";
      public const string FactoryScene = "FactoryScene";
   }
}

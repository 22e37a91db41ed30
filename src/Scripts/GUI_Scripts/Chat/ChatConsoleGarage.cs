/*
 * Garage-screen console that adds scene entry, starting a match, spectator setup and a help line
 * on top of the shared commands. Its HandleCommand override tries the base commands first and
 * falls back to its own only when the base returns false. It logs at Info level.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Managers;
using Unity.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityClient.Utility;

namespace UnityClient.GUI_Scripts.Chat
{
	public class ChatConsoleGarage : ChatConsoleBase
	{	
		protected override LogLevel _logLevel { get { return LogLevel.Info; } }

		/// <summary>
		/// Matching is case-insensitive. "empty" returns null without a message, while an unknown
		/// name returns null after posting a usage message.
		/// </summary>
		GameScene? ParseScene(string sceneName)
		{
			switch (sceneName.ToLower ())
			{
				case "volcano" : return GameScene.Volcano;
				case "village" : return GameScene.Village;
				case "lilies" : return GameScene.Lilies;
				case "factory" : return GameScene.Factory;
				case "empty" : return null;
				default:
					ChatConsoleBase.AddConsoleMessage ("wrong scene name, expected one of (volcano, village, lilies, factory)");
					return null;
			}
		}

		void HandleEnter(string sceneName)
		{
			GameManager.Instance.LogInfo (_logLevel, "enter to {0}", sceneName);
			var scene = ParseScene (sceneName);
			if (scene != null)
			{
				LoadLevelManager.SetSceneToLoad(scene.Value);
			}
			else if (sceneName == "empty")
			{
				SceneManager.LoadScene("EmptyScene");
			}
			
		}
		
		void HandlePlay()
		{
			GameManager.Instance.LogInfo (_logLevel, "start play");
			if (Share.GarageScene)
			{
				Share.GarageScene.Gui.TopPanel.Play();
			}
			
		}

		void HandleHelp()
		{
			ChatConsoleBase.AddConsoleMessage ("available commands: enter(scene), play, spectator(on, free)");
		}

		void HandleSpectator(string firstParam, string secondParam)
		{
			// devMode is false when the first argument is "1" or "on", and spectator is true for
			// "1" or "free". Example: "/spectator on free" calls SetSpectator(false, true).
			bool devMode = !(firstParam == "1" || firstParam.ToLower() == "on");
			bool spectator = secondParam == "1" || secondParam.ToLower() == "free";
			Share.GarageScene.SetSpectator (devMode, spectator);
		}

		protected override bool HandleCommand(string commandName, string[] commandParams)
		{
			if (base.HandleCommand(commandName, commandParams))
			{
				return true;
			}
			// Missing arguments become empty strings, so the handlers below never index past the
			// array.
			string param1 = commandParams.Length > 0 ? commandParams[0] : string.Empty;
			string param2 = commandParams.Length > 1 ? commandParams[1] : string.Empty;
			

			if (commandName == "help")
			{
				HandleHelp();
				return true;
			}
			if (commandName == "enter")
			{
				HandleEnter(param1);
			}
			else if (commandName == "play")
			{
				HandlePlay();
			}
			else if (commandName == "spectator")
			{
				HandleSpectator(param1, param2);
			}
			else
			{
				ChatConsoleBase.AddConsoleMessage ("wrong command: " + commandName);
				return false;
			}
			return true;
		}
	}
}

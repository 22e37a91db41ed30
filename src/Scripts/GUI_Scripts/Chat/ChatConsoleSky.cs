/*
 * In-battle console that reaches the game scene's geometry, environment and GUI through
 * ICustomizable, and adds FPS counter, material, spectator and exit commands. Its HandleCommand
 * override runs the shared commands first. Any remaining command that is not one of the fixed
 * names but has an argument is treated as a manager command: the first argument picks the manager
 * and the next two are passed on. It keeps the base Warn log level and posts replies through
 * AddConsoleMessage.
 */
using UnityClient.Managers;
using Unity.Utils;
using UnityClient.Utility;

namespace UnityClient.GUI_Scripts.Chat
{
	public class ChatConsoleSky : ChatConsoleBase
	{	
		/// <summary>
		/// Maps a case-insensitive type word to one of the scene's managers. Unknown words post a
		/// message and return null, which callers must check.
		/// </summary>
		ICustomizable GetManager(string type)
		{
			switch (type.ToLower ())
			{
				case "geometry" : return Share.GameScene.Geometry;
				case "enviroment" : return Share.GameScene.Enviroment;
				case "gui" : return Share.GameScene.Gui;
				default:
					ChatConsoleBase.AddConsoleMessage("not found manager by type " + type);
					return null;
			}
		}

		void HandleDestroy(ICustomizable manager, string param1, string param2)
		{
			GameManager.Instance.LogDebug (_logLevel, "handle destroy, params: {0}, {1}", param1, param2);
			manager.Destroy (param1, param2);
		}

		void HandleDisable(ICustomizable manager, string param1, string param2)
		{
			GameManager.Instance.LogDebug (_logLevel, "handle disable, params: {0}, {1}", param1, param2);
			manager.Disable (param1, param2);
		}

		void HandleEnable(ICustomizable manager, string param1, string param2)
		{
			GameManager.Instance.LogDebug (_logLevel, "handle enable, params: {0}, {1}", param1, param2);
			manager.Enable (param1, param2);
		}

		void HandleInfo(ICustomizable manager)
		{
			GameManager.Instance.LogDebug (_logLevel, "handle disable");
			manager.Info ();
		}

		void HandleHelp(string commandType)
		{
			// Without a type the general command list is printed; with one, the chosen manager
			// prints its own help.
			if (string.IsNullOrEmpty (commandType))
			{
				var tmp = string.Format (
				                 "available single commands: help, enablefps, resetfps\n" +
				                 "available managers: geometry, enviroment\n" +
				                 "available managers commands: disable, destroy, help, info");
				ChatConsoleBase.AddConsoleMessage (tmp);
			}
			else
			{
				var manager = GetManager(commandType);
				if (manager != null)
				{
					manager.Help();
				}
			}
			
		}

		/// <summary>
		/// The room is left only while a battle is active, but the state and the pending scene
		/// switch to the garage in every case.
		/// </summary>
		void HandleExit()
		{
			if (Share.CurrentBattle != null)
			{
				Share.Client.Rooms.Exit ();	
			}
			
			Share.SetCurrentState (GameState.Garage);
			LoadLevelManager.SetSceneToLoad(TorriRex.Model.Config.GameScene.Garage);
		}

		protected override bool HandleCommand(string commandName, string[] commandParams)
		{
			if (base.HandleCommand(commandName, commandParams))
			{
				return true;
			}
			if (commandName == "help")
			{
				HandleHelp(commandParams.Length > 0 ? commandParams[0] : null);
			}
			else if (commandName == "exit")
			{
				HandleExit();
			}
			else if (commandName == "enablefps" || commandName == "disablefps")
			{
				if (Share.GameScene.Gui.FpsCounter)
				{
					Share.GameScene.Gui.FpsCounter.SetActive (commandName == "enablefps");
				}
				else
				{
					ChatConsoleBase.AddConsoleMessage ("fps counter was not found");	
				}
			}
			else if (commandName == "resetfps")
			{
				if (Share.GameScene.Gui.FpsCounter)
				{
					Share.GameScene.Gui.FpsCounter.Reset ();
				}
				else
				{
					ChatConsoleBase.AddConsoleMessage ("fps counter was not found");	
				}
			}
			else if (commandName == "simple")
			{
				Share.GameScene.Geometry.SetSimpleMat(commandParams[0]);
			}
			else if (commandName == "restore")
			{
				Share.GameScene.Geometry.RestoreMat(commandParams[0]);
			}
			else if (commandName == "spectator" )
			{
				Share.GameScene.SetSpectatorMode(commandParams[0].ToLower() == "on");
			}
			else if (commandParams.Length > 0)
			{
				var manager = GetManager(commandParams[0]);
				string param2 = commandParams.Length >= 3 ? commandParams[2] : null;
				// When GetManager fails the user sees two messages, its own and this one.
				if (manager == null)
				{
					ChatConsoleBase.AddConsoleMessage (string.Format ("manager for {0} was not set", commandParams[0]));
				}	
				else if (commandName == "destroy")
				{
					HandleDestroy(manager, commandParams[1], param2);
				}
				else if (commandName == "disable")
				{
					HandleDisable(manager, commandParams[1], param2);
				}
				else if (commandName == "enable")
				{
					HandleEnable(manager, commandParams[1], param2);
				}
				else if (commandName == "info")
				{
					HandleInfo(manager);	
				}
				else
				{
					// An unrecognised verb with a valid manager is only logged, and the method
					// still returns true.
					GameManager.Instance.LogWarn (_logLevel, "unexpected command {0}", commandName);
				}	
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

/*
 * Parses slash-prefixed chat lines into a lowercased command name and an argument list, and runs
 * the commands shared by every console: log level, vsync, pool report, asset unload and the
 * test-build wallet top-up. The public HandleCommand(string) first calls ParseCommand, then the
 * virtual HandleCommand(name, params). Subclasses override that overload, call the base first, and
 * handle the command themselves only when it returns false. IsCommand decides beforehand which
 * chat lines are routed here, and replies go to whichever chat label is on screen through the
 * static AddConsoleMessage.
 */
using System;
using System.Linq;
using Common.Nexus;
using PathologicalGames;
using TorriRex.Model.Types;
using Unity.Utils;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
	public class ChatConsoleBase	{
		/// <summary>
		/// Level used for this console's own debug and warning logs; subclasses can override it.
		/// </summary>
		protected virtual LogLevel _logLevel { get { return LogLevel.Warn; } }

		void ParseCommand(string s, out string commandName, out string[] commandParams)
		{
			GameManager.Instance.LogDebug(_logLevel, "parse string {0}", s);
			// Empty entries are removed, so the first token is never empty and Substring(1) only
			// drops its leading slash. Example: "/VSync  1" gives the name "vsync" and the params
			// ["1"].
			string[] tmp = s.Split (new []{' '}, StringSplitOptions.RemoveEmptyEntries);
			if (tmp.Length < 2)
			{
				if (tmp.Length == 1)
				{
					commandName = tmp[0].ToLower().Substring(1);
					commandParams = new string[0];
				}
				else
				{
					// Blank or all-space input leaves an empty name, which no handler matches.
					GameManager.Instance.LogWarn(_logLevel, "command name in string {0} was not found", s);
					commandName = string.Empty;
					commandParams = new string[0];
					return;
				}
			}
			else
			{
				commandName = tmp[0].ToLower().Substring(1);
				commandParams = new string[tmp.Length - 1];
				Array.Copy(tmp, 1, commandParams, 0, tmp.Length - 1);
				GameManager.Instance.LogDebug(_logLevel,"command {0} parsed, command name {1}, params {2}", s, commandName, string.Join (", ", commandParams));
			}
			
		}

		void VSync(string[] parameters)
		{
			if (parameters.Length != 1)
			{
				AddConsoleMessage (string.Format("wrong number of parameters for vsync command: {0}", parameters.Length));
				return;
			}
			// Only "2", "1" and "true" enable vsync; any other word, such as "yes", falls through
			// to 0 and turns it off.
			switch (parameters[0]) {
				case "2":
				QualitySettings.vSyncCount = 2;
					break;
				case "1":
				case "true":
				QualitySettings.vSyncCount = 1;
					break;
				case "0":
				case "false":
				default:
				QualitySettings.vSyncCount = 0;
					break;
			}

			AddConsoleMessage (string.Format("new vsync count: {0}", QualitySettings.vSyncCount));
		}

		void HandleLog(string param)
		{
			AddConsoleMessage("not impl");
		}

		void HandleLogger(string param)
		{
			AddConsoleMessage("wrong param for logger, expected (add)");
		}

		void HandleWallet(string[] parameters)
		{
			if (parameters.Length != 3)
			{
				AddConsoleMessage("wrong num of params for wallet command, required 3: command, Currency, value");
				return;
			}
			var first = parameters[0];
			// ParseCurrency returns a nullable; null means the text named no currency.
			var cur = ArenaUtils.ParseCurrency(parameters[1]);
			if (cur == null)
			{
				AddConsoleMessage(string.Format("2nd parameter for wallet coummand should be a Currency, received: {0}", parameters[1]));
				return;
			}
			Currency currency = cur.Value;
			int value;
			if (!int.TryParse(parameters[2], out value))
			{
				AddConsoleMessage(string.Format("3rd parameter for wallet command should be an integer, received: {0}", parameters[2]));
				return;
			}
			// Money is granted only for the "add" subcommand in a test build; otherwise the
			// request is refused after all arguments have been checked. UpdateGUI refreshes the
			// garage displays after the change.
			if (first == "add" && DevelopManager.TestBuild)
			{
				AddConsoleMessage(string.Format("handle add money, cur: {0}, value: {1}", currency, value));
				Share.Client.Admin.ForceAddMoney(currency, value);
				Share.GarageScene.UpdateGUI();
			}
			else
			{
				AddConsoleMessage(string.Format("wrong command name for wallet command"));
			}
		}

		void HandlePerformance()
		{
			// Pools are looked up by each PoolType name, and every enum value gets one log line
			// whether or not its pool is found.
			foreach (var pool in Enum.GetValues(typeof (OtherConfigs.PoolType)).Cast<object>())
			{
				if (PoolManager.Pools.ContainsKey(pool.ToString()))
					GameManager.Instance.LogInfo("pool {0}: {1}", pool, PoolManager.Pools[pool.ToString()].ToString());
				else
					GameManager.Instance.LogInfo("pool {0} was not found", pool);
			}
		}

		/// <summary>
		/// Returns true when the command was handled here, so overriding consoles try their own
		/// commands only on false.
		/// </summary>
		protected virtual bool HandleCommand(string commandName, string[] commandParams)
		{
			GameManager.Instance.LogInfo ("handle command {0} with params {1}", commandName, string.Join (", ", commandParams));
			if (commandName == "log" && commandParams.Length > 0)
			{
				switch (commandParams[0])
				{
						// An unknown level name returns false, letting a subclass treat the line
						// as its own command.
						case "debug" : DevelopManager.UnityLogLevel = LogLevel.Debug; break;
						case "info" : DevelopManager.UnityLogLevel = LogLevel.Info; break;
						case "warn" : DevelopManager.UnityLogLevel = LogLevel.Warn; break;
						case "error" : DevelopManager.UnityLogLevel = LogLevel.Error; break;
					default:
							return false;
				}

				Debug.LogFormat ("handled log for level {0}", commandParams[0]);
				return true;
			}
			if (commandName == "performance")
			{
				HandlePerformance();
				return true;
			}
			if (commandName == "vsync")
			{
				VSync(commandParams);
				return true;
			}
			if (commandName == "log" && commandParams.Length > 0)
			{
				HandleLog(commandParams[0]);
				return true;
			}
			if (commandName == "clean")
			{
				// Frees assets that the loaded scenes no longer reference.
				Resources.UnloadUnusedAssets();
				return true;
			}
			if (commandName == "logger" && commandParams.Length > 0)
			{
				HandleLogger(commandParams[0]);
				return true;
			}
			if (commandName == "wallet")
			{
				HandleWallet(commandParams);
				return true;
			}

			return false;
		}

		public bool IsCommand(string s)
		{
			GameManager.Instance.LogDebug ("chech is command string >{0}<", s);
			// Test builds route every slash line to the console; other builds route only lines
			// starting with /log or /vsync, a prefix test that also admits /logger.
			if (DevelopManager.TestBuild) {
				return s.StartsWith ("/");
			}
			return s.StartsWith ("/log") || s.StartsWith ("/vsync");
		}

		public void HandleCommand(string s)
		{
			GameManager.Instance.LogDebug ("handle command {0}", s);
			string responseCommand;
			string[] responseParams;
			ParseCommand (s, out responseCommand, out responseParams);
			// The bool result is dropped; subclasses report unknown commands themselves.
			HandleCommand (responseCommand, responseParams);
		}


		public static void AddConsoleMessage(string msg)
		{
			// The garage chat takes priority when both scenes exist; with neither present the
			// message is discarded. ObjectId(0L) is passed as the message owner.
			if (Share.GarageScene != null)
				Share.GarageScene.Chat.LabelChat.Add (msg, new ObjectId(0L));
			else if (Share.GameScene != null && Share.GameScene.Gui.ChatPanel != null)
				Share.GameScene.Gui.ChatPanel.LabelChat.Add (msg, new ObjectId(0L));
		}
	}
}

/*
 * Fills a developer panel of buttons, or disables the panel at Start unless
 * DevelopManager.TestPanels is on. _type picks which set of buttons Start installs. Most buttons
 * pass text commands to the chat console's handler as if they were typed. Others toggle garage
 * scene objects, GUI parts, the player ship or camera offsets. The hide button is placed
 * vertically according to the panel type.
 */
using UnityClient.GUI_Scripts.Garage;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
	internal class TestButtonsPanel : MonoBehaviour
	{
		[SerializeField]
		TestPanelType _type;
		[SerializeField]
		UIButton[] _buttons;
		[SerializeField]
		HideButton _hideButton;

		/// <summary>
		/// Each value picks one button set in Start and one hide-button position in HideButtonYpos.
		/// </summary>
		internal enum TestPanelType
		{
			CameraPresets, GeometrySettings, Enviroment, Service, Garage1, Garage2, Garage3,
		}

		const float HideButtonHeight = 110f;

		void Start()
		{
			if ( ! DevelopManager.TestPanels)
			{
				GUIUtils.SetActive(false, this);
				return;
			}
			// Every button first gets a no-op action and an empty label, so buttons the chosen set
			// doesn't cover show blank. The set methods then replace the label and add their
			// action alongside the no-op.
			SetEmptyButtons();
			switch (_type)
			{
				case TestPanelType.CameraPresets:
					SetCameraButtons();
					break;
				case TestPanelType.GeometrySettings:
					SetGeometryButtons();
					break;
				case TestPanelType.Enviroment:
					SetEnviromentButtons();
					break;
				case TestPanelType.Service:
					SetServiceButtons();
					break;
				case TestPanelType.Garage1:
					SetGarageButtons1();
					break;
				case TestPanelType.Garage2:
					SetGarageButtons2();
					break;
				case TestPanelType.Garage3:
					SetGarageButtons3();
					break;
			}
			// set hide button position
			var widget = _hideButton.GetComponent<UIWidget>();
			// Anchors 55 units above and below the centre give a 110-unit button; for Service,
			// -205 gives bottom -260 and top -150.
			widget.bottomAnchor.absolute = HideButtonYpos() - 55;
			widget.topAnchor.absolute = HideButtonYpos() + 55;
		}
		/// <summary>
		/// Panels that share a value share a vertical slot. An unexpected type is logged and gets
		/// 0.
		/// </summary>
		int HideButtonYpos()
		{
			switch (_type)
			{
				case TestPanelType.Garage1:
				case TestPanelType.CameraPresets:
					return 135;
				case TestPanelType.GeometrySettings:
					return 25;
				case TestPanelType.Enviroment:
				case TestPanelType.Garage2:
					return -95;
				case TestPanelType.Service:
				case TestPanelType.Garage3:
					return -205;
			}
			MonoBehaviourUtils.LogError(this, "unexpected panel type");
			return 0;
		}
		/// <summary>
		/// Sends the text through the chat console's command handler exactly as if it had been
		/// typed.
		/// </summary>
		void FakeConsoleCommand(string command)
		{
			Share.GameScene.Gui.ChatPanel.ChatConsole.HandleCommand(command);
		}

		void SetGeometryButtons()
		{
			SetButton(0, () => FakeConsoleCommand("/disable geometry all"), "dis all geom");
			SetButton(1, () => FakeConsoleCommand("/disable geometry half"), "dis half geom");
			SetButton(2, () => FakeConsoleCommand("/enable geometry all"), "en geom");
			SetButton(3, () => FakeConsoleCommand("/disable enviroment all"), "dis env");
			SetButton(4, () => FakeConsoleCommand("/enable enviroment all"), "en env");
		}

		/// <summary>
		/// Button 6 sends several enable commands in one click through EnableClouds.
		/// </summary>
		void SetEnviromentButtons()
		{
			SetButton(0, () => FakeConsoleCommand("/disable enviroment fog"), "dis fog1");
			SetButton(1, () => FakeConsoleCommand("/enable enviroment fog"), "en fog1");
			SetButton(2, () => FakeConsoleCommand("/disable enviroment fogmanager"), "dis fog2");
			SetButton(3, () => FakeConsoleCommand("/enable enviroment fogmanager"), "en fog2");
			SetButton(4, () => FakeConsoleCommand("/disable enviroment sky"), "dis sky");
			SetButton(5, () => FakeConsoleCommand("/disable enviroment particles"), "dis particles");
			SetButton(6, EnableClouds, "enable clouds&gulls");
		}
		void DisableFog()
		{
			FakeConsoleCommand("/disable enviroment fog");	
			FakeConsoleCommand("/disable enviroment fogmanager");	
		}
		void EnableFog()
		{
			FakeConsoleCommand("/enable enviroment fog");	
			FakeConsoleCommand("/enable enviroment fogmanager");	
		}
		void EnableClouds()
		{
			FakeConsoleCommand("/enable enviroment horizon");	
			FakeConsoleCommand("/enable enviroment horizon");	
			FakeConsoleCommand("/enable enviroment particles");	
			FakeConsoleCommand("/enable enviroment decoration");	
			FakeConsoleCommand("/enable enviroment gulls");	
		}

		void SetActiveServiceObjs(bool state)
		{
			Share.GameScene.SceneService.SetActiveObjs(state);
		}
		/// <summary>
		/// Toggles the player ship's shadow first and then its whole GameObject.
		/// </summary>
		void SetShip(bool state)
		{
			CurrentPlayerController.Instance.GetComponent<CurrentPlayerShipGeometry>().SetActiveShadow(state);
			CurrentPlayerController.Instance.gameObject.SetActive(state);
		}
		/// <summary>
		/// Button 6 gets a no-op action and a blank label.
		/// </summary>
		void SetServiceButtons()
		{
			
			SetButton(0, () => SetActiveServiceObjs(false), "dis service");
			SetButton(1, () => SetActiveServiceObjs(true), "en service");
			SetButton(2, () => FakeConsoleCommand("/disable gui all"), "dis gui");
			SetButton(3, () => FakeConsoleCommand("/enable gui all"), "en gui");
			SetButton(4, () => SetShip(false), "dis ship");
			SetButton(5, () => SetShip(true), "en ship");
			SetButton(6, () => {}, string.Empty);
		}

		/// <summary>
		/// Toggles the whole GameObject under the given garage root.
		/// </summary>
		void SetGarageGeometry(Transform root, bool state)
		{
			root.gameObject.SetActive(state);
		}
		/// <summary>
		/// Buttons come in pairs for one garage root each: even ids disable it and odd ids enable
		/// it.
		/// </summary>
		void SetGarageButtons1()
		{
			SetButton(0, () => SetGarageGeometry(Share.GarageScene.FogRoot, false), "dis fog");
			SetButton(1, () => SetGarageGeometry(Share.GarageScene.FogRoot, true), "en fog");
			SetButton(2, () => SetGarageGeometry(Share.GarageScene.DustRoot, false), "dis dust");
			SetButton(3, () => SetGarageGeometry(Share.GarageScene.DustRoot, true), "en dust");
			SetButton(4, () => SetGarageGeometry(Share.GarageScene.GlowRoot, false), "dis glow");
			SetButton(5, () => SetGarageGeometry(Share.GarageScene.GlowRoot, true), "en glow");
			SetButton(6, () => SetGarageGeometry(Share.GarageScene.SteamRoot, false), "dis steam");
			SetButton(7, () => SetGarageGeometry(Share.GarageScene.SteamRoot, true), "en steam");
		}

		void SetGarageButtons2()
		{
			SetButton(0, () => SetGarageGeometry(Share.GarageScene.AngarGeometry, false), "dis geom");
			SetButton(1, () => SetGarageGeometry(Share.GarageScene.AngarGeometry, true), "en geom");
			SetButton(2, () => SetGarageGeometry(Share.GarageScene.AngarService, false), "dis service");
			SetButton(3, () => SetGarageGeometry(Share.GarageScene.AngarService, true), "en service");
			SetButton(4, () => SetGarageGeometry(Share.GarageScene.ShipsRoot, false), "dis ships");
			SetButton(5, () => SetGarageGeometry(Share.GarageScene.ShipsRoot, true), "en ships");
			SetButton(6, () => SetGarageGeometry(Share.GarageScene.Sky, false), "dis sky");
			SetButton(7, () => SetGarageGeometry(Share.GarageScene.Sky, true), "en sky");
		}

		/// <summary>
		/// Toggles the garage top panel, chat, ship summary and achievement notifications together.
		/// </summary>
		void SetActiveGarageGui(bool state)
		{
			var gs = Share.GarageScene;
			GUIUtils.SetActive(state, gs.Gui.TopPanel, gs.Chat);
			GUIUtils.SetActive(state, gs.Gui.ShipSummary.gameObject, gs.AchieveNotifications.gameObject);
		}
        void SetActiveGuiCode(bool state)
		{
		}
		void SetGarageButtons3()
		{
			SetButton(0, () => SetActiveGarageGui(false), "dis gui");
			SetButton(1, () => SetActiveGarageGui(true), "en gui");
			SetButton(2, () => SetActiveGuiCode(false), string.Empty);
			SetButton(3, () => SetActiveGuiCode(true), string.Empty);
			SetButton(4, () => SetGarageGeometry(Share.GarageScene.FingerGesturesTr, false), "dis gestures");
			SetButton(5, () => SetGarageGeometry(Share.GarageScene.FingerGesturesTr, true), "en gestures");
			SetButton(6, () => SetGarageGeometry(Share.GarageScene.Lights, false), "dis lights");
			SetButton(7, () => SetGarageGeometry(Share.GarageScene.Lights, true), "en lights");
		}

		/// <summary>
		/// Ids outside the array are logged and ignored. onClick.Add appends, so each call stacks
		/// another action on the button rather than replacing the old one. The label goes to the
		/// first TextMeshPro found among the button's children.
		/// </summary>
		void SetButton(int id, EventDelegate.Callback action, string labelText)
		{
			if (id < 0 || id >= _buttons.Length)
			{
				MonoBehaviourUtils.LogError(this, "try to set button of wrong id {0} for test buttons panel", id);
				return;
			}
			UIButton button = _buttons[id];
			button.onClick.Add(new EventDelegate(action));
			var lb = button.GetComponentInChildren<TMPro.TextMeshPro>();
			lb.text = labelText;
		}
		void SetEmptyButtons()
		{
			for (int i = 0; i < _buttons.Length; i++)
			{
				SetButton(i, () => {}, string.Empty);
			}
		}
		/// <summary>
		/// Each preset passes a vertical and then a horizontal offset to the main camera; for
		/// example, preset 1 uses 60 and -40.
		/// </summary>
		void SetCameraButtons()
		{
			SetButton(0, () => SetCameraPreset(60f, -40f), "cam preset 1");
			SetButton(1, () => SetCameraPreset(40f, -50f), "cam preset 2");
			SetButton(2, () => SetCameraPreset(25f, -45f), "cam preset 3");
			SetButton(3, () => SetCameraPreset(15f, -40f), "cam preset 4");
			SetButton(4, () => SetCameraPreset(5f, -20f), "cam preset 5");
			SetButton(5, () => SetCameraPreset(15f, -20f), "cam preset 6");
			SetButton(6, () => SetCameraPreset(25f, -20f), "cam preset 7");
		}
		void SetCameraPreset(float vertOffset, float horizOffset)
		{
			Share.GameScene.SceneService.MainCamera.SetOffsets(vertOffset, horizOffset);
		}
	}
}

/*
 * One level segment of the strip under the ability tree, whose bar is filled from the ship on the
 * garage upgrade panel. Connectors are hidden at the first and last level, and a positive width
 * resizes the backing sprite to width - 8 and centres the label on it.
 */
using TorriRex.Model.Config;
using Unity.Localization;
using UnityClient.GUI_Scripts;
using TMPro;
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip
{
	class ShipLevelComponent : MonoBehaviour {
		private const int SubstrWidthChanging = -8;
		private const int MaxProgressWidthChanging = -8;

		[SerializeField] private UISprite _substrate;
		[SerializeField] private UISprite _progressBar;
		[SerializeField] private TextMeshPro _label;

		[SerializeField] private UISprite _connectorLeft;
		[SerializeField] private UISprite _connectorRight;
		[SerializeField] private UISprite _levelsSeparator;


		private int _lvl;


		private ShipTemplate _template { get { return Share.GarageScene.upgradeShipPanel.ShipTemplate; } }
		private TorriRex.Model.Boat.Ship _ship { get { return Share.GarageScene.upgradeShipPanel.Ship; } }
		
		
		private int _maxProgressWidth { get { return _substrate.width + MaxProgressWidthChanging; } }

		public void SetComponent(int lvl, int width = 0) {
			_lvl = lvl;
			GUIUtils.SetActive(lvl != 1, _connectorLeft);
			GUIUtils.SetActive(lvl != _template.MaxLvl(), _connectorRight);
			GUIUtils.SetActive(lvl != _template.MaxLvl(), _levelsSeparator);
			_label.text = string.Format("{0} {1}", LangUtils.Lang("ShipParametersCommon.Level"), lvl);
			if (width > 0) {
				int w = width + SubstrWidthChanging;
				_substrate.width = w;
				_label.transform.localPosition = new Vector3(_substrate.transform.localPosition.x + w/2, 0, 0);
			}
			UpdateComponent();
		}

		public void UpdateComponent() {
			// With no ship the level is 0, so every bar is hidden. Levels below the ship's are
			// full; its current level is filled by progress, so backing 192 gives max 184 and
			// progress 0.5 gives 92; higher levels stay hidden.
			var lvl = _ship == null ? 0 : _ship.GetLevel();
			if (_lvl < lvl) {
				GUIUtils.SetActive(true, _progressBar);
				_progressBar.width = _maxProgressWidth;
			} else if (_lvl == lvl) {
				var progr = _ship.GetLevelProgr();
				var w = (int)Mathf.Lerp(0, _maxProgressWidth, progr);
				if (w > 0) {
					GUIUtils.SetActive(true, _progressBar);
					_progressBar.width = w;
				}
				else {
					GUIUtils.SetActive(false, _progressBar);
				}
			}
			else {
				GUIUtils.SetActive(false, _progressBar);
			}
		}
	}
}

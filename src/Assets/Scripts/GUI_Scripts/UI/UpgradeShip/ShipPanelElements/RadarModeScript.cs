/*
 * Hides RoundForeground on start; ChangeMode toggles it and refreshes the panel.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip
{
	public class RadarModeScript : MonoBehaviour {
		public GameObject RoundForeground;
		void Start() {

			NGUITools.SetActiveSelf(RoundForeground, false);
		}

		void Update() {

		}

		public void ChangeMode() {

			// Tests activeInHierarchy, so an inactive parent makes this turn it on.
			if (RoundForeground.activeInHierarchy) {
				NGUITools.SetActiveSelf(RoundForeground, false);
			}
			else {
				NGUITools.SetActiveSelf(RoundForeground, true);
			}
			transform.GetComponent<UIPanel>().Refresh();
		}
	}
}

/*
 * Opens the assigned add-money panel on click and refreshes its UIPanel.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class AddMoreMoney : MonoBehaviour {

        public GameObject AddMoneyPanel;

        private void OnClick() 
        {
            AddMoneyPanel.SetActive(true);
            AddMoneyPanel.GetComponent<UIPanel>().Refresh();
        }
    }
}

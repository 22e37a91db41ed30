/*
 * Shows exactly the icon object that matches the given ability and hides the Empty placeholder.
 */
using UnityEngine;
using Unity.Localization;
using UnityClient.Utility;
using TorriRex.Model.Config;
using UnityClient.Configs;

namespace UnityClient.GUI_Scripts
{
    /// <summary>
    /// Класс окошка возможности выбора способности. Фактически там отображена иконка только.
    /// </summary>
    public class AbilitySelected : MonoBehaviour
    {
        public GameObject[] AbilityIcons;
        public GameObject Empty;

        public void SetIcon(AbilityId abilityId)
        {
            for (int i = 0; i < AbilityIcons.Length; i++)
            {
                // Index i stands for ability id i + 1, so id 3 shows AbilityIcons[2]; an id
                // outside that range leaves every icon hidden.
                NGUITools.SetActive(AbilityIcons[i].gameObject, (i + 1) == (int)abilityId);
            }
            NGUITools.SetActive(Empty, false);
        }
    }
}

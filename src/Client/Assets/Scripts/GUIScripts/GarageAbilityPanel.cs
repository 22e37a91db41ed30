using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    /// <summary>
    /// Класс, который оперирует состоянием панели с выбранными абилками
    /// </summary>
    public class GarageAbilityPanel : MonoBehaviour
    {
        protected void Awake()
        {
            // The only effect of this component is logging this error on Awake.
            Debug.LogError("uses obsolete script GarageAbilityPanel");
        }
    }
}

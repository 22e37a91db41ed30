/*
 * Registers this object as an EventSystem pointer-click receiver; the handler body takes no
 * action.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Unity.Utils
{
    public class ClickPlane : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
        }
    }
}

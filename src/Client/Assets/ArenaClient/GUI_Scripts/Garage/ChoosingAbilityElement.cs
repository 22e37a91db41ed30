/*
 * Shows one ability icon picked from an array by casting the AbilityId to an index, plus an on/off
 * selection sprite that Awake turns off.
 */
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    public class ChoosingAbilityElement : MonoBehaviour
    {
        [SerializeField]
        private UISprite[] icons;
        [SerializeField]
        private UISprite selectionSprite;

        public AbilityId abilityId { get; private set; }

        void Awake()
        {
            Debug.Log("use obsolete script on " + name);
            SetSelection(false);
        }

        void OnClick()
        {
            Debug.LogError("not impl");
        }

        public void SetAbility(AbilityId abilityId)
        {
            this.abilityId = abilityId;
            GUIUtils.SetActive(false, icons);
            // All icons are hidden first so only one stays visible, which means the icons array
            // must be ordered by AbilityId value; an id beyond the array throws
            // IndexOutOfRangeException.
            GUIUtils.SetActive(true, icons[(int)abilityId]);
        }

        public void SetSelection(bool value)
        {
            GUIUtils.SetActive(value, selectionSprite);
        }
    }
}

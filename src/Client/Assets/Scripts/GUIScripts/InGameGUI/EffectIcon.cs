/*
 * Shows an active effect on the in-game HUD. Only the two double-damage effects are handled: they
 * hide the sprite and show the text label, and any other effect throws NotImplementedException.
 */
using System;
using TorriRex.Model.Config;
using TMPro;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    class EffectIcon : MonoBehaviour
    {
        [SerializeField] private UISprite _sprite;
        [SerializeField] private TextMeshPro _label;
        [SerializeField] private UISlider _slider;

        private void SetDoubleDamage()
        {
            GUIUtils.SetActive(false, _sprite);
            GUIUtils.SetActive(true, _label);
        }

        public void Set(EffectId effectId)
        {
            if (effectId == EffectId.DoubleDamage ||
               effectId == EffectId.TutorialDoubleDamage)
                SetDoubleDamage();
            else
                throw new NotImplementedException();
        }
    }
}

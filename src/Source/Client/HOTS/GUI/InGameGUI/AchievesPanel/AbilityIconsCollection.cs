using System;
using TorriRex.Model.Config;
using UnityEngine;
using UnityClient.Configs;

namespace UnityClient.GUI_Scripts
{
    /// <summary>
    /// Служебный класс, для сохранения соответствия ID иконок и спрайтов аттласа в инспекторе.
    /// </summary>
    class AbilityIconsCollection : MonoBehaviour
    {
        /// <summary>
        /// Serializable pair so the inspector can edit the ability-to-sprite mapping.
        /// </summary>
        [Serializable]
        class AbilityIcon
        {
            [SerializeField]
            private AbilityId _ability;
            public AbilityId ability { get { return _ability; } }

            [SerializeField]
            private UISprite _icon;
            public UISprite icon { get { return _icon; } }
        }

        /// <summary>
        /// Edited in the inspector; this class performs no lookup itself.
        /// </summary>
        [SerializeField]
        private AbilityIcon[] icons;
    }
}

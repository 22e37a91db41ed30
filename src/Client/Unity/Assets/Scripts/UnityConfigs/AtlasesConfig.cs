/*
 * Switches NGUI reference atlases between a local low-quality atlas and an HD atlas taken from the
 * loaded atlas bundles. SetQuality asks each entry to point its reference atlas's replacement at
 * the atlas for the chosen quality. It raises OnSetQualityEvent in every case, but records
 * currentQuality only when every entry reached that quality. CheckQuality picks HD or SD from the
 * screen size and re-applies whenever that differs from the recorded value. A partial HD switch
 * therefore leaves currentQuality unset, and later CheckQuality calls retry it.
 */
using System;
using System.Linq;
using TorriRex.Share.Utility;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Configs
{
    internal class AtlasesConfig : MonoBehaviour
    {
        public delegate void OnSetQuality(AtlasQuality q);

        // need to wait for some atlases loading to know needed replacement
        // subscribe to this event to do it and only than work with NGUI
        public event OnSetQuality OnSetQualityEvent;

        public enum AtlasQuality
        {
            SD,
            HD
        }

        public enum AtlasType
        {
            Unknown,

            Abilities,
            Common,
            Controls,
            Garage,
            InGame,
            Tutorial,
            PlayButton,
            Weapons,
            Shop,
            AbilitiesTransparent,
            ShipsSmall
        }

        [Serializable]
        private class AtlasEntry
        {
            [SerializeField] private AtlasType _type;
            [SerializeField] private UIAtlas _refAtlas;
            [SerializeField] private UIAtlas _sdAtlas;

            public AtlasType Type
            {
                get { return _type; }
            }

            public UIAtlas RefAtlas
            {
                get { return _refAtlas; }
            }

            /// <summary>
            /// Returns false when the requested quality could not really be reached, while still
            /// handing back a usable atlas. HD with atlas bundles not yet loaded yields the SD
            /// atlas and false. An Unknown type uses its SD atlas even for HD and counts as
            /// success.
            /// </summary>
            private bool TryGetQualityAtlas(AtlasQuality quality, out UIAtlas atlas)
            {
                switch (quality)
                {
                    case AtlasQuality.SD:
                        atlas = _sdAtlas; // use local low-quality atlas
                        break;

                    case AtlasQuality.HD:
                        if (_type == AtlasType.Unknown)
                            atlas = _sdAtlas;
                        else if (UnityConfigs.Bundles.Atlases.IsLoaded())
                            atlas = UnityConfigs.Bundles.Atlases.GetAtlas(_type);
                        else
                        {
                            atlas = _sdAtlas; // load local low-quality atlas
                            return false;
                        }
                        break;

                    default:
                        Debug.LogError("try to get atlas of unexpected quality: " + quality);
                        // Keeping the current replacement leaves the UI unchanged for a quality
                        // this switch does not handle.
                        atlas = _refAtlas.replacement; // use previous
                        return false;
                }
                return true;
            }

            /// <summary>
            /// The Unity bool test skips a null or destroyed atlas, so the previous replacement
            /// stays in place. The return value reports only whether the quality was reached, not
            /// whether a replacement happened.
            /// </summary>
            internal bool SetQuality(AtlasQuality quality)
            {
                UIAtlas atlas;
                bool canQuality = TryGetQualityAtlas(quality, out atlas);
                if (atlas)
                    _refAtlas.replacement = atlas;
                return canQuality;
            }
        }

        [Serializable]
        private class ScreenQualityResolver
        {
            [SerializeField] private int _requiredHeight;
            [SerializeField] private int _requiredWidth;


            /// <summary>
            /// Both sides must meet their thresholds. With 1280x720 required, a 1920x700 screen
            /// gets SD.
            /// </summary>
            internal AtlasQuality ScreenQuality
            {
                get { return (Screen.width >= _requiredWidth && Screen.height >= _requiredHeight) ? AtlasQuality.HD : AtlasQuality.SD; }
            }
        }


        [SerializeField] private AtlasEntry[] _atlases;

        [SerializeField] private ScreenQualityResolver _qualityResolver;

        [InspectorButton("SetHd")]
        [SerializeField] private bool _setHd;

        [InspectorButton("SetSd")]
        [SerializeField] private bool _setSd;

        /// <summary>
        /// Stays null until one SetQuality call succeeds for all entries. CurrentQuality reports SD
        /// in the meantime.
        /// </summary>
        private AtlasQuality? currentQuality;

        public AtlasQuality CurrentQuality
        {
            get { return currentQuality ?? AtlasQuality.SD; }
        }


        private void SetQuality(AtlasQuality quality)
        {
            if (_atlases == null)
            {
                this.LogError("atlases was not inited in atlases config");
                return;
            }

            bool allSetted = true;

            // A null entry is logged and marks the switch as incomplete, but the remaining entries
            // are still switched.
            for (int j = 0; j < _atlases.Length; j++)
            {
                if (_atlases[j] == null)
                {
                    this.LogError("atlas entry #{0} was not inited in atlases config", j);
                    allSetted = false;
                }
                else
                    allSetted &= _atlases[j].SetQuality(quality);
            }
            if(OnSetQualityEvent != null)
                OnSetQualityEvent(quality);  // trigger this even when all atlases hasn't been loaded. It is called with local stuff.

            // Leaving currentQuality as it was makes the next CheckQuality try the same quality
            // again.
            if(allSetted)
                currentQuality = quality;
        }

        public AtlasQuality ScreenQuality
        {
            get { return _qualityResolver.ScreenQuality; }
        }

        public void CheckQuality()
        {
            AtlasQuality quality = ScreenQuality;
            // The comparison lifts to the nullable type, so null != HD is true and the first call
            // always applies a quality.
            if (quality != currentQuality)
                SetQuality(quality);
        }


        public void SetHd()
        {
            SetQuality(AtlasQuality.HD);
        }


        public void SetSd()
        {
            SetQuality(AtlasQuality.SD);
        }


        /// <summary>
        /// First throws InvalidOperationException when no entry has this type. A null element in
        /// _atlases throws inside the lambda before a match is found.
        /// </summary>
        public UIAtlas GetRefAtlas(AtlasType type)
        {
            return _atlases.First(entry => entry.Type == type).RefAtlas;
        }
    }
}

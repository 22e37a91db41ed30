/*
 * Controls the music sources under musicRoot for one scene. It registers itself as
 * Share.Sound.SceneMusic for its lifetime, so volume changes from MainSoundManager reach it. It
 * starts music only if the saved music volume is above zero, and it stops or re-enables music as
 * the volume crosses zero.
 */
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Game;
using UnityClient.SoundScripts;
using UnityEngine;

namespace UnityClient.Managers
{
    internal class MusicLevelManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject musicRoot;
        
        private MusicSourceController[] _musicControllers;

        private void Awake ()
        {
            Share.Sound.SceneMusic = this;
            // GetComponentsInChildren without includeInactive skips controllers on inactive
            // objects, so only those active at Awake are managed.
            _musicControllers = musicRoot.GetComponentsInChildren<MusicSourceController>();
        }

        private void Start()
        {
            SetMusicActive(Share.Sound.MusicValue > 0f);
        }

        private void OnDestroy()
        {
            Share.Sound.SceneMusic = null;
        }
        public void SetMusicActive(bool state)
        {
            if (musicRoot)
                musicRoot.SetActive(state);
            if (state)
            {
                foreach (var musicController in _musicControllers)
                {
                    if (musicController != null)
                        musicController.Play(null);
                }
            }
        }
        
        public void UpdateMusicVolume(float value)
        {
            // A volume of zero or below hides musicRoot instead of setting the sources to zero.
            if (value <= 0)
            {
                SetMusicActive(false);
                return;
            }

            // Reactivates the root in case an earlier zero volume hid it, then passes the volume
            // to each controller.
            musicRoot.SetActive(true);
            for (var i = 0; i < _musicControllers.Length; i++)
            {
                _musicControllers[i].ChangeVolume(value);
            }
        }
    }
}

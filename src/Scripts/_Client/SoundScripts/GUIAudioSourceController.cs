/*
 * Plays a GUI sound through the configured GUI sound player when its widget is pressed or clicked,
 * depending on the activation type set in the inspector. The sound type starts from the serialized
 * default and can be changed at runtime; on an active object the change takes effect one frame
 * later. A false return from the player means no source was set, and that is reported with the
 * object's name.
 */
using System.Collections;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.SoundScripts
{
    [ExecuteInEditMode]
    class GUIAudioSourceController : MonoBehaviour
    {
        [SerializeField]
        GUISoundManager.GUISoundType type;
        [SerializeField]
        GUISoundActivationType activationType;
        
        [SerializeField]
        int _priority;
        [SerializeField]
        bool _forcePlay;
        
        GUISoundManager.GUISoundType currentSoundType;

        void Awake()
        {
            SetDefaultSoundType();
        }

        /// <summary>
        /// Fires only when the press goes down; failures aren't reported during test runs, and
        /// unlike OnClick no force flag is passed.
        /// </summary>
        void OnPress(bool state)
        {
            if (activationType == GUISoundActivationType.OnPressOn && state)
            {
                bool isSourceSet = Configs.UnityConfigs.Audio.GUISounds.Play(currentSoundType, _priority);
                if (!isSourceSet && !GameManager.IsTestRun)
                    NetworkUtils.ReportObjName(transform, "gui audio source doesn't set");
            }
        }

        void OnClick()
        {
            if (activationType == GUISoundActivationType.OnClick)
                if (!Configs.UnityConfigs.Audio.GUISounds.Play(currentSoundType, _priority, _forcePlay))
                    NetworkUtils.ReportObjName(transform, "gui audio source doesn't set");
        }

        /// <summary>
        /// Waits one frame, so a press or click handled in the current frame still uses the
        /// previous type.
        /// </summary>
        IEnumerator SetSoundTypeRoutine(GUISoundManager.GUISoundType type)
        {
            yield return null;
            currentSoundType = type;
        }

        public void SetSoundType(GUISoundManager.GUISoundType type)
        {
            // Coroutines can't start on inactive objects, so those take the new type at once.
            if (gameObject.activeInHierarchy)
                StartCoroutine(SetSoundTypeRoutine(type));
            else
                currentSoundType = type;
        }

        public void SetDefaultSoundType()
        {
            currentSoundType = type;
        }

        enum GUISoundActivationType
        {
            OnPressOn,
            OnClick
        }
    }
}

/*
 * Applies a named label style preset to the TextMeshPro on the same object, at start and whenever
 * SetPreset changes the preset.
 */
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;


namespace UnityClient.GUI_Scripts
{
    /// <summary>
    /// Runs in edit mode too, so presets show in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class LabelConfiguratorNGUI : MonoBehaviour
    {
        [SerializeField]
        LabelPreset _setting;

        [SerializeField]
        bool _editorRealtimeUpdate;

        TMPro.TextMeshPro _text;
        /// <summary>
        /// Limits the missing-config error to one log per component.
        /// </summary>
        bool _errorLogged;

        void Awake()
        {
            _text = GetComponent<TMPro.TextMeshPro>();
        }

        void Start()
        {
            SetLabel();
        }

        
        void SetLabel()
        {
            if (_text == null)
                return;

            if (UnityConfigs.Instance == null)
            {
                if (_errorLogged)
                    return;
                this.LogError("not found unity config for set label");
                _errorLogged = true;
                return;
            }
            LabelSettingsConfig.SettingEntry setting = UnityConfigs.LabelSettings.GetSettings(_setting);

            // A preset with no entry logs an error and leaves the text unchanged.
            if (setting == null) this.LogError("not found label settings config");
            else setting.SetLabel(ref _text);
        }

        public void SetPreset(LabelPreset preset)
        {
            _setting = preset;
            SetLabel();
        }
    }
}

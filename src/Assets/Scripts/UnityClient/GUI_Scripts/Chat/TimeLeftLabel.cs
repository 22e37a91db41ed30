using System;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
    /// <summary>
    /// Обратный отсчёт в UILabel своего объекта (м:сс); объект виден, пока идёт отсчёт.
    /// </summary>
    [RequireComponent(typeof(UILabel))]
    public class TimeLeftLabel : MonoBehaviour
    {
        private DateTime _end;
        private UILabel _label;

        /// <summary> Идёт ли отсчёт. </summary>
        public bool Enabled { get; private set; }

        public int SecondsLeft
        {
            get { return Enabled ? Mathf.Max(0, (int)Math.Ceiling((_end - DateTime.UtcNow).TotalSeconds)) : 0; }
        }

        /// <summary> Начать отсчёт с указанного числа секунд; 0 - остановить и скрыть. </summary>
        public void StartTimer(int seconds)
        {
            _end = DateTime.UtcNow.AddSeconds(seconds);
            Enabled = seconds > 0;
            gameObject.SetActive(Enabled);
            UpdateText();
        }

        private void Update()
        {
            if (!Enabled)
                return;
            if (SecondsLeft <= 0)
            {
                StartTimer(0);
                return;
            }
            UpdateText();
        }

        private void UpdateText()
        {
            if (_label == null)
                _label = GetComponent<UILabel>();
            if (_label != null)
                _label.text = TimeSpan.FromSeconds(SecondsLeft).ToUiStringMinSec();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;
using Common.Nexus;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
    /// <summary>
    /// Текст чата: последние сообщения с их авторами в UILabel своего объекта (колесо мыши листает историю),
    /// по клику на строку сообщает автора этой строки.
    /// </summary>
    [RequireComponent(typeof(UILabel))]
    public class LabelChat : MonoBehaviour
    {
        public enum ChatDirection
        {
            NewAtBottom,
            NewAtTop
        }

        public ChatDirection TextDirection = ChatDirection.NewAtBottom;

        /// <summary> Сколько сообщений хранится. </summary>
        public int MaxMessages = 100;

        /// <summary> Сколько строк видно в окне чата. </summary>
        public int VisibleLines = 10;

        /// <summary> Высота строки текста, для поиска строки под курсором. </summary>
        public float LineHeight = 20f;

        public event Action<ObjectId> OnChatClick;

        private struct Entry
        {
            public string Text;
            public ObjectId From;
        }

        private readonly List<Entry> _messages = new List<Entry>();
        private readonly List<Entry> _shown = new List<Entry>();
        /// <summary>
        /// How many of the newest messages lie below the visible window; 0 means the view follows
        /// new messages.
        /// </summary>
        private int _scrollBack;
        private UILabel _label;

        public void Add(string text, ObjectId from)
        {
            _messages.Add(new Entry { Text = text, From = from });
            if (_messages.Count > MaxMessages)
                _messages.RemoveAt(0);
            // A scrolled-back view moves up by one so it keeps showing the same messages, capped
            // at the oldest window.
            if (_scrollBack > 0)
                _scrollBack = Mathf.Min(_scrollBack + 1, Mathf.Max(0, _messages.Count - VisibleLines));
            Refresh();
        }

        public void RemoveAllMessagesFrom(ObjectId from)
        {
            _messages.RemoveAll(m => m.From == from);
            Refresh();
        }

        /// <summary> Вернуться к последним сообщениям. </summary>
        public void DoAutoscroll()
        {
            _scrollBack = 0;
            Refresh();
        }

        private void OnScroll(float delta)
        {
            var lines = delta > 0 ? 1 : delta < 0 ? -1 : 0;
            // One line per wheel event whatever the delta; with 25 messages and 10 visible lines
            // the offset stays within 0..15.
            _scrollBack = Mathf.Clamp(_scrollBack + lines, 0, Mathf.Max(0, _messages.Count - VisibleLines));
            Refresh();
        }

        private void OnClick()
        {
            var top = (_label != null ? _label.height : 0) * 0.5f;
            var line = Mathf.FloorToInt((top - transform.InverseTransformPoint(UICamera.lastHit.point).y) / LineHeight);
            var from = line >= 0 && line < _shown.Count ? _shown[line].From : ObjectId.Bad;
            if (OnChatClick != null)
                OnChatClick(from);
        }

        private void Refresh()
        {
            _shown.Clear();
            var end = _messages.Count - _scrollBack;
            for (var i = Mathf.Max(0, end - VisibleLines); i < end; i++)
                _shown.Add(_messages[i]);
            if (TextDirection == ChatDirection.NewAtTop)
                _shown.Reverse();

            if (_label == null)
                _label = GetComponent<UILabel>();
            if (_label == null)
                return;
            var sb = new StringBuilder();
            foreach (var entry in _shown)
            {
                if (sb.Length > 0)
                    sb.Append('\n');
                sb.Append(entry.Text);
            }
            _label.text = sb.ToString();
        }
    }
}

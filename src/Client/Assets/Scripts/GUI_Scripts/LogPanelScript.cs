/*
 * Shows kill messages by reusing a fixed pool of LogEntry slots set in the inspector. Start hides
 * every slot and picks mobile or standalone anchoring and text alignment. SetLog takes the first
 * hidden slot, fills it with the killer's and victim's nicknames from the current battle and their
 * colours, and adds it to _visibleEntries. The OnEntryDisable callback handed to the slot removes
 * it from that list again. When every slot is active, the kill is not shown.
 */
using System.Collections.Generic;
using TorriRex.Model;
using UnityEngine;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Utility;
using UnityClient.Managers;
using Common.Nexus;


namespace UnityClient.GUI_Scripts
{
    public class LogPanelScript : MonoBehaviour
    {
        #region editor properties
        [SerializeField]
        private LogEntry[] _entries;

        [SerializeField]
        private Color _killerColor;

        [SerializeField]
        private Color _victimColor;

        [SerializeField]
        private Color _currentPlayerColor;

        /// <summary>
        /// _duration and _hidingDuration are passed unchanged to each entry.
        /// </summary>
        [SerializeField]
        private float _duration;

        [SerializeField]
        private float _hidingDuration;

        [SerializeField]
        private AnchorSetter _anchorSetter;

        /// <summary>
        /// These bools carry InspectorButton attributes that name DebugEntry, SetStandalone and
        /// SetMobile.
        /// </summary>
        [InspectorButton("DebugEntry")]
        [SerializeField]
        bool _debugEntry;

        [InspectorButton("SetStandalone")]
        [SerializeField]
        bool _setStandalone;

        [InspectorButton("SetMobile")]
        [SerializeField]
        bool _setMobile;
        #endregion

        private bool _isTimeLeftLogged;
        private Coroutine _timeLeftLogCoroutine;
        private readonly List<LogEntry> _visibleEntries = new List<LogEntry>(); 

        private static ObjectId PlayerId
        {
            get { return Share.Client.User.Id; }
        }

        private void Start()
        {
            for(var i=0;i<_entries.Length;++i)
            {
                if (_entries[i] != null)
                    _entries[i].Disable();
            }

            if (DevelopManager.IsMobile)
                SetMobile();
            else
                SetStandalone();
        }

        /// <summary>
        /// Scans in array order and returns the first non-null slot whose GameObject is inactive,
        /// or null when all are in use.
        /// </summary>
        private LogEntry GetEmptyEntry()
        {
            for (var i = 0; i < _entries.Length; ++i)
            {
                if (_entries[i] != null && !_entries[i].gameObject.activeSelf)
                    return _entries[i];
            }

            return null;
        }

        /// <summary>
        /// Each entry gets this as its disable callback, so it leaves _visibleEntries when it turns
        /// off. An entry not in the list is ignored.
        /// </summary>
        private void OnEntryDisable(LogEntry entry)
        {
            if(_visibleEntries.Contains(entry))
                _visibleEntries.Remove(entry);
        }

        public void SetLog(ObjectId killerId, ObjectId victimId)
        {
            var emptyEntry = GetEmptyEntry();
            if (emptyEntry != null && !emptyEntry.gameObject.activeSelf)
            {
                var killerName = Share.CurrentBattle.GetNick(killerId);
                var victimName = Share.CurrentBattle.GetNick(victimId);
                // The local player's name gets _currentPlayerColor on either side. If the player
                // killed themselves, both names use it.
                var killerColor = killerId == PlayerId
                     ? _currentPlayerColor
                     : _killerColor;
                var victimColor = victimId == PlayerId
                     ? _currentPlayerColor
                     : _victimColor;
                emptyEntry.SetEntry(killerName, killerColor, victimName, victimColor, _duration, _hidingDuration, OnEntryDisable);
                _visibleEntries.Add(emptyEntry);
            }
        }

        private void DebugEntry()
        {
            var emptyEntry = GetEmptyEntry();
            emptyEntry.SetEntry("killer", _killerColor, "victim", _victimColor, _duration, _hidingDuration, OnEntryDisable);
            _visibleEntries.Add(emptyEntry);
        }

        private void SetStandalone()
        {
            _anchorSetter.SetDefaultAnchor();
            foreach (var entry in _entries)
            {
                if (entry != null)
                    entry.SetAlignment(TMPro.TextAlignmentOptions.TopRight);
            }
        }

        private void SetMobile()
        {
            _anchorSetter.SetMobileAnchor();
            foreach (var entry in _entries)
            {
                if (entry != null)
                    entry.SetAlignment(TMPro.TextAlignmentOptions.Top);
            }
        }
    }
}

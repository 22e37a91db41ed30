/*
 * Shows new-achievement notifications with two entries that take turns, so several notifications
 * arriving at once play one after another instead of stacking. Init, called from Awake, prepares
 * both entries and subscribes OnAchieveLevel to the garage event; OnDestroy unsubscribes.
 * OnAchieveLevel starts an entry when one is free or queues the notification. Each entry's
 * callback, OnNotificationDone, takes one queued notification and routes it again.
 */
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    /// <summary>
    /// Управляет отображением информации о появлении новых ачивок.
    /// Появление новой ачивки на единицу уровня является событийно-вызываемым. Но ачивки могут появляться толпой.
    /// Для предотвращения затухания от наложения, имеется панелька.
    /// Панелька состоит из 2х блоков-объектов наследованных от базового класса панелек частных извещений.
    /// </summary>
    class AchieveNotificationPanel : MonoBehaviour
    {
        [SerializeField]
        private AchieveNotificationEntry _entry1;
        [SerializeField]
        private AchieveNotificationEntry _entry2;

        [SerializeField]
        private float _moveOffset;

        [SerializeField]
        private AnimationCurve _movementCurve;

        [SerializeField]
        private float _transparencyDisturbValue;

        [SerializeField]
        private AnimationCurve _transparentCurve;

        /// <summary>
        /// Notifications that found both entries busy, shown in arrival order.
        /// </summary>
        Queue<NotifyEntry> _unshowedEntries = new Queue<NotifyEntry>();

        struct NotifyEntry
        {
            public AchieveId id;
            public int lvl;
        }

        void Awake()
        {
            Init();
        }

        void OnEnable()
        {
            // In a test run three notifications are sent: the first starts entry 1, and the other
            // two are queued because entry 1 is still blocking its neighbour.
            if (GameManager.IsTestRun)
            {
                Debug.Log("test show achieve notifications");                
                OnAchieveLevel(AchieveId.BuyAll4ClassShips, 1);
                OnAchieveLevel(AchieveId.DMFlawless, 1);
                OnAchieveLevel(AchieveId.CollectBonusInOneBattle, 1);
            }
        }

        void OnDestroy()
        {
            Share.Client.Garage.OnAchieveLevel -= OnAchieveLevel;
        }

        /// <summary>
        /// Takes one notification and routes it again; if both entries are still busy, it goes back
        /// to the end of the queue.
        /// </summary>
        void OnNotificationDone()
        {
            if (_unshowedEntries.Count > 0)
            {
                var entry = _unshowedEntries.Dequeue();
                OnAchieveLevel(entry.id, entry.lvl);
            }
        }

        void OnAchieveLevel(AchieveId id, int lvl)
        {
            // An entry may start only while it is idle and the other entry is no longer in its
            // blocking phase, so two notifications never appear at the same moment.
            if (!_entry1.IsActive && !_entry2.IsDisturbAnother)
            {
                StartCoroutine(_entry1.AppearAnimation(id, lvl, _moveOffset, _movementCurve, _transparentCurve, _transparencyDisturbValue, OnNotificationDone));
            }
            else if (!_entry2.IsActive && !_entry1.IsDisturbAnother)
            {
                StartCoroutine(_entry2.AppearAnimation(id, lvl, _moveOffset, _movementCurve, _transparentCurve, _transparencyDisturbValue, OnNotificationDone));
            }
            else
            {
                // Both entries are busy or blocked, so the notification waits for the next
                // callback.
                _unshowedEntries.Enqueue(new NotifyEntry { id = id, lvl = lvl });
            }
        }

        public void Init()
        {
            _entry1.Init();
            _entry2.Init();

            Share.Client.Garage.OnAchieveLevel += OnAchieveLevel;
        }
    }
}

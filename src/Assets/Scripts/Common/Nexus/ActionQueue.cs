/*
 * Holds delayed actions in a list sorted by due time and then by the order they were posted. A
 * lock guards the list, so any thread may call Add. Process moves the entries that are due, under
 * the lock, into a second list and runs them outside the lock. An action posted while Process runs
 * therefore waits for a later Process, even with no delay. The second list is cleared in every
 * case, including when an error is rethrown.
 */
using System;
using System.Collections.Generic;

namespace Common.Nexus
{
    /// <summary>
    /// Actions posted from any thread, each with a delay, run by Process() on the thread that owns the
    /// queue (the main loop) in the order they fall due. With throwErrors a failing action stops
    /// Process with its exception; otherwise it is logged and the rest run.
    /// </summary>
    public class ActionQueue
    {
        /// <summary>
        /// Serial breaks ties between equal due times, so actions due at the same instant run in
        /// the order they were added.
        /// </summary>
        private struct Entry
        {
            public DateTime Due;
            public long Serial;
            public Action Action;
        }

        private readonly ILogger _log;
        private readonly bool _throwErrors;
        private readonly List<Entry> _entries = new List<Entry>();
        private readonly List<Entry> _due = new List<Entry>();
        private long _serial;

        public ActionQueue(LogMaker.Factory logFactory, bool throwErrors)
        {
            _log = LogMaker.GetClassLogger(logFactory, typeof(ActionQueue));
            _throwErrors = throwErrors;
        }

        public void Add(Action action)
        {
            Add(action, TimeSpan.Zero);
        }

        public void Add(Action action, TimeSpan delay)
        {
            lock(_entries)
            {
                var entry = new Entry { Due = DateTime.UtcNow + delay, Serial = _serial++, Action = action };
                var index = _entries.Count;
                // The scan starts from the end and stops at the first entry that is not later, so
                // equal entries keep their posting order. Example: with entries due 5, 7 and 7, a
                // new entry due 7 goes after both 7s.
                while(index > 0 && Later(_entries[index - 1], entry))
                {
                    index--;
                }
                _entries.Insert(index, entry);
            }
        }

        public void Process()
        {
            var now = DateTime.UtcNow;
            lock(_entries)
            {
                var count = 0;
                // The list is sorted, so the due entries form a prefix; counting stops at the
                // first entry due after now.
                while(count < _entries.Count && _entries[count].Due <= now)
                {
                    count++;
                }
                _due.AddRange(_entries.GetRange(0, count));
                _entries.RemoveRange(0, count);
            }
            try
            {
                foreach(var entry in _due)
                {
                    try
                    {
                        entry.Action();
                    }
                    catch(Exception e)
                    {
                        // When an error is rethrown, the remaining due actions are not run, and
                        // the finally clears them, so they are not run later either.
                        if(_throwErrors)
                        {
                            throw;
                        }
                        _log.Error(e, "Action failed");
                    }
                }
            }
            finally
            {
                _due.Clear();
            }
        }

        private static bool Later(Entry a, Entry b)
        {
            return a.Due > b.Due || (a.Due == b.Due && a.Serial > b.Serial);
        }
    }
}

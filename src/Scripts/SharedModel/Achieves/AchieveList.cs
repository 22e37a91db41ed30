/*
 * Tracks per-user achievement progress: a counter and a taken-prize level for each achievement id,
 * plus streak counters and "count once" bit masks. AddValue, SetMaxValue, AddInARow and AddOnce
 * feed the counters through ChangeValue, which marks the user as modified and raises OnLevel when
 * a counter first reaches the threshold of the next level. Thresholds and rewards come from
 * AchieveConfig, indexed by the current level. TakePrize advances the level and pays the reward.
 * Write and Read persist everything in a versioned, sparse byte format, and Read rebuilds the
 * cached Available count.
 */
using System;
using System.Collections.Generic;
using Common.Nexus;
using Common.Objects;
using TorriRex.Model.Config;
using AchieveId = TorriRex.Model.Config.AchieveId;

namespace TorriRex.Model.Achieves
{
    public class AchieveList
    {
        /// <summary>
        /// Number of prizes already taken per achievement, indexed by (int)AchieveId; sized MaxId +
        /// 1 so every configured id has a slot.
        /// </summary>
        private readonly byte[] _levels;
        /// <summary>
        /// Progress counter per achievement, indexed by (int)AchieveId.
        /// </summary>
        private readonly int[] _values;

        /// <summary>
        /// Current unbroken streak per achievement; an absent key means a streak of zero.
        /// </summary>
        private readonly Dictionary<AchieveId, int> _inarow = new Dictionary<AchieveId, int>(); 
        /// <summary>
        /// Per achievement, a bit mask of the onceIds already counted; it is serialized as one
        /// Int32.
        /// </summary>
        private readonly Dictionary<AchieveId, Bits32> _once = new Dictionary<AchieveId, Bits32>();
        /// <summary>
        /// Receives ModifiedFlags.User whenever persisted achievement state changes, so the user
        /// gets saved.
        /// </summary>
        private readonly ModifiedBlocks<User> _modified;

        public AchieveList(ModifiedBlocks<User> modified)
        {
            _modified = modified;
            _levels = new byte[AchieveConfig.MaxId + 1];
            _values = new int[AchieveConfig.MaxId + 1];
        }

        /// <summary>
        /// Cached number of prizes ready to take. TakePrize and Read recount it, LevelAdded bumps
        /// it by one, and ChangeValue leaves it alone.
        /// </summary>
        public int Available { get; private set; }

        /// <summary>
        /// Zero or negative increments are ignored, and so is any achievement whose levels are all
        /// taken. Example: value 7 plus 3 gives ChangeValue(id, 10).
        /// </summary>
        public void AddValue(AchieveId achieveId, int value)
        {
            if (value <= 0) return;
            if (IsComplete(achieveId)) return;
            ChangeValue(achieveId, _values[(int)achieveId] + value);
        }

        /// <summary>
        /// Only ever raises the counter, so it keeps a best-so-far value; it does not check
        /// IsComplete.
        /// </summary>
        public void SetMaxValue(AchieveId achieveId, int value)
        {
            if (value <= _values[(int)achieveId]) return;
            ChangeValue(achieveId, value);
        }

        /// <summary>
        /// The counter stores the best streak. Example: three wins, a break, then two wins leave
        /// the streak at 2 and the value at 3.
        /// </summary>
        public void AddInARow(AchieveId achieveId)
        {
            var val = _inarow.Increase(achieveId, 1);
            SetMaxValue(achieveId, val);
            _modified.Set(ModifiedFlags.User);
        }

        public void BreakInARow(AchieveId achieveId)
        {
            _inarow.Remove(achieveId);
            _modified.Set(ModifiedFlags.User);
        }

        /// <summary>
        /// Each onceId counts toward the achievement only the first time. The updated mask is
        /// stored back even if AddValue ignored the increment.
        /// </summary>
        public void AddOnce(AchieveId achieveId, int onceId)
        {
            Bits32 once;
            if (_once.TryGetValue(achieveId, out once) && once[onceId]) return;
            AddValue(achieveId, 1);
            once[onceId] = true;
            _once[achieveId] = once;
        }

        public int CountOnce(AchieveId achieveId)
        {
            Bits32 once;
            return _once.TryGetValue(achieveId, out once) ? once.Count() : 0;
        }

        public int GetLevel(AchieveId achieveId)
        {
            return _levels[(int)achieveId];
        }

        public int GetValue(AchieveId achieveId)
        {
            return _values[(int)achieveId];
        }

        /// <summary>
        /// The threshold for the next level is LevelValue[level]. Example: LevelValue {10, 50} at
        /// level 1 gives 50. Once every level is taken it returns int.MaxValue, so no value can
        /// reach it.
        /// </summary>
        public int GetMax(AchieveId achieveId)
        {
            var info = AchieveConfig.Get(achieveId);
            var level = GetLevel(achieveId);
            return level < info.LevelValue.Length ? info.LevelValue[level] : int.MaxValue;
        }

        /// <summary>
        /// Can exceed 1 when the counter has passed the threshold before the prize is taken.
        /// </summary>
        public float GetProgress(AchieveId achieveId)
        {
            var value = GetValue(achieveId);
            var max = GetMax(achieveId);
            return (float)value / max;
        }

        public bool IsPrizeAvailable(AchieveId achieveId)
        {
            return !IsComplete(achieveId) && GetValue(achieveId) >= GetMax(achieveId);
        }

        public bool IsComplete(AchieveId achieveId)
        {
            return _levels[(int)achieveId] >= AchieveConfig.Get(achieveId).LevelValue.Length;
        }

	    /// <summary>
	    /// Pays the reward for the current level and does not check IsPrizeAvailable itself.
	    /// Non-Maximize achievements subtract the threshold so any surplus carries over (value 12,
	    /// max 10 leaves 2). Maximize achievements keep their best value.
	    /// </summary>
	    public Reward TakePrize(User user, AchieveId achieveId)
        {
            var info = AchieveConfig.Get(achieveId);
            var reward = info.Reward[_levels[(int)achieveId]];
            if (info.Type != AchieveType.Maximize) _values[(int)achieveId] -= GetMax(achieveId);
            ++_levels[(int)achieveId];

            _modified.Set(ModifiedFlags.User);

            user.GiveReward(reward, true);
            Available = CountAvailable();

            return reward;
        }

        /// <summary>
        /// Walks the configured achievements of the group; All is the default.
        /// </summary>
        public int CountAvailable(AchieveGroup group = AchieveGroup.All)
        {
            int res = 0;
            foreach (var info in AchieveConfig.Enumerate(group))
                if (IsPrizeAvailable(info.Id)) ++res;
            return res;
        }

        /// <summary>
        /// Sums levels, so this counts prizes taken, not achievements finished.
        /// </summary>
        public int CountCompleted(AchieveGroup group)
        {
            int res = 0;
            foreach (var info in AchieveConfig.Enumerate(group))
                res += GetLevel(info.Id);
            return res;
        }

        /// <summary>
        /// Called at the start of Read so that any entry missing from the stream reads as zero. It
        /// does not set the modified flag.
        /// </summary>
        public void Reset()
        {
            _levels.Fill(0);
            _values.Fill(0);
            _inarow.Clear();
            _once.Clear();
            Available = 0;
        }
        
        /// <summary>
        /// Format version 2. Levels and values are written as sparse (index, value) lists that skip
        /// entries at zero or below. Counts and indexes are written as one byte each.
        /// </summary>
        public void Write(ByteWriter writer)
        {
            writer.WriteUInt8(2);

            // Уровни может быть много. Большинство не выставлены. Сделаем список.
            var values = _values;
            var levels = _levels;
            int numLevels = 0, numValues = 0;
            for (int i = 0; i < levels.Length; ++i)
            {
                if (levels[i] > 0) ++numLevels;
                if (values[i] > 0) ++numValues;
            }
            writer.WriteUInt8(numLevels);
            for (int i = 0; i < levels.Length; ++i)
            {
                if (levels[i] > 0)
                {
                    writer.WriteUInt8(i);
                    writer.WriteUInt8(levels[i]);
                }
            }
            writer.WriteUInt8(numValues);
            for (int i = 0; i < values.Length; ++i)
            {
                if (values[i] > 0)
                {
                    writer.WriteUInt8(i);
                    writer.Write7BitEncodedInt(values[i]);
                }
            }
            writer.WriteUInt8(_inarow.Count);
            foreach (var pair in _inarow)
            {
                writer.WriteUInt8((int)pair.Key);
                writer.Write7BitEncodedInt(pair.Value);
            }
            writer.WriteUInt8(_once.Count);
            foreach (var pair in _once)
            {
                writer.WriteUInt8((int)pair.Key);
                writer.WriteInt32(pair.Value.Data);
            }
        }

        /// <summary>
        /// Streaks are read only from version 1 on and once-masks only from version 2 on. Level and
        /// value indexes outside the arrays are skipped. Dictionary.Add throws on a duplicate key
        /// in the streak or once lists.
        /// </summary>
        public void Read(ByteReader reader)
        {
            // Прочитать.
            var version = reader.ReadInt8();

            Reset();

            {
                var num = reader.ReadUInt8();
                while (num-- > 0)
                {
                    var index = reader.ReadUInt8();
                    var val = reader.ReadUInt8();
                    if(index < _levels.Length) _levels[index] = val;
                }
            }
            {
                var num = reader.ReadUInt8();
                while (num-- > 0)
                {
                    var index = reader.ReadUInt8();
                    var val = reader.Read7BitEncodedInt();
                    if (index < _values.Length) _values[index] = val;
                }
            }
            if(version >= 1)
            {
                var num = reader.ReadUInt8();
                while (num-- > 0)
                    _inarow.Add((AchieveId)reader.ReadUInt8(), reader.Read7BitEncodedInt());
            }
            if (version >= 2)
            {
                var num = reader.ReadUInt8();
                while (num-- > 0)
                    _once.Add((AchieveId)reader.ReadUInt8(), new Bits32(reader.ReadInt32()));
            }

            Available = CountAvailable();
        }

        /// <summary>
        /// OnLevel fires only when the value crosses the current threshold from below. Example: max
        /// 10, current 8, new 11 raises OnLevel(id, level + 1). A second jump past later thresholds
        /// does not fire again until TakePrize raises the level.
        /// </summary>
        private void ChangeValue(AchieveId achieveId, int value)
        {
            var current = _values[(int)achieveId];

            _modified.Set(ModifiedFlags.User);

            _values[(int)achieveId] = value;

            if(OnLevel != null && current < GetMax(achieveId) && value >= GetMax(achieveId))
                OnLevel(achieveId, _levels[(int)achieveId] + 1);
        }

        /// <summary>
        /// Arguments are the achievement id and the level it has just reached.
        /// </summary>
        public event Action<AchieveId, int> OnLevel; // AchieveId, newLevel

        /// <summary>
        /// Increments the cached Available without recounting it.
        /// </summary>
        public void LevelAdded()
        {
            ++Available;
        }
    }
}

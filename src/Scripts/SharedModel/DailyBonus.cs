/*
 * Keeps a daily-bonus streak counter and the UTC time of the last grant. Check resets the streak
 * after a 49-hour gap. Give pays the reward for the current day, capped at the configured maximum,
 * plus a reward that depends on friend count, and stamps the time. ServerGive checks the client's
 * idea of the streak against the server's before paying, and Write/Read persist both fields.
 */
using System;
using Common.Nexus;
using Common.Nexus.DebugLog;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model
{
    public class DailyBonus
    {
        /// <summary>
        /// Какой сегодня по порядку день
        /// </summary>
        private int _days; // обратить внимание: это не совсем дни игры

        /// <summary>
        /// UTC time of the last grant; Give sets it.
        /// </summary>
        private DateTime _lastGive;

        /// <summary>
        /// The server waits 22 hours and the client 23, so the server accepts a request the client
        /// already considers due. Example: after a grant at 10:00, the client waits until 09:00 the
        /// next day and the server until 08:00.
        /// </summary>
        public bool CanGiveNow(bool server = false)
        {
            var now = DateTime.UtcNow;
            return now > _lastGive + TimeSpan.FromHours(server ? 22 : 23);
        }

        /// <summary>
        /// Check runs first so a lapsed streak restarts at day 0 before the reward is chosen.
        /// </summary>
        public void Give(User user, int friends)
        {
            Check();
            Give(user, _days, friends);

            _days++;
        }

        /// <summary>
        /// Uses _days as stored, without calling Check.
        /// </summary>
        public Reward NextReward(User user)
        {
            return RewardConfig.Get(RewardReason.DaylyBonus, RewardN(_days)).Value;
        }

        public DateTime LastTime()
        {
            return _lastGive;
        }

        /// <summary>
        /// Вызывается на сервере принудительно по запросу от клиента
        /// </summary>
        /// <param name="daysOnClient">Сколько дней полда</param>
        public int ServerGive(User user, int friends, int dayNowOnClient, int daysOnClient)
        {
            // Returns 0 on success, 1 if the grant is too early and 2 if the streaks disagree.
            // Check runs first so the server's own 49-hour reset applies before the comparison.
            Check();
            DebugLog.Log.Debug("dailybonus {0} friends={1} dayNowOnClient={2} daysOnClient={3} _days={4} ", user, friends, dayNowOnClient, daysOnClient, _days);
            // A client streak of 0 restarts the streak: it pays the day-0 reward and sets the
            // streak to 1.
            if(daysOnClient == 0)
            {
                if(!CanGiveNow(true)) return 1;
                Give(user, 0, friends);
                _days = 1;
            }
            else
            {
                // Example: the server has 3 days and the client sends 2, so nothing is paid and 2
                // is returned.
                if(daysOnClient != _days) return 2;
                if(!CanGiveNow(true)) return 1;
                Give(user, _days, friends);
                ++_days;
            }
            // Records the streak length as a best-so-far achievement value.
            user.Achieves.SetMaxValue(AchieveId.PlayEveryDay, _days);
            user.Modified.Set(ModifiedFlags.Daylies);
            return 0;
        }

        public int DaysReceived()
        {
            Check();
            return _days;
        }

        public void Write(ByteWriter writer)
        {
        	writer.Write7BitEncodedInt(_days);
            writer.WriteDateTime(_lastGive);
        }

        /// <summary>
        /// Before version 9 an extra number is skipped. Before version 10 the stored time is
        /// discarded. In both cases the last grant is set to one day ago, which clears both the 22-
        /// and 23-hour waits. fixTime, when given, adjusts the loaded time.
        /// </summary>
        public void Read(ByteReader reader, int version, Func<DateTime, DateTime> fixTime)
        {
            _days = reader.Read7BitEncodedInt();
            if(version < 9)
            {
                reader.Read7BitEncodedInt();
                _lastGive = DateTime.UtcNow - TimeSpan.FromDays(1);
            }
            else if(version < 10)
            {
                _lastGive = reader.ReadDateTime();
                _lastGive = DateTime.UtcNow - TimeSpan.FromDays(1);
            }
            else
            {
                _lastGive = reader.ReadDateTime();
            }

            if(fixTime != null)
                _lastGive = fixTime(_lastGive);
        }
        /// <summary>
        /// Caps the reward index. Example: with a configured maximum of 6, day 10 uses reward 6.
        /// </summary>
        private int RewardN(int days)
        {
            return Math.Min(RewardConfig.Max(RewardReason.DaylyBonus), days);
        }
        private void Give(User user, int days, int friends)
        {
            int day = RewardN(days);
            _lastGive = DateTime.UtcNow;
            user.GiveReward(RewardReason.DaylyBonus, day);
            user.GiveReward(RewardConfig.GetDaylyForFriends(friends), false);
        }
        /// <summary>
        /// 49 hours gives roughly a day of slack after the bonus becomes due before the streak is
        /// lost.
        /// </summary>
        private void Check()
        {
            var now = DateTime.UtcNow;
            if(now >= _lastGive + TimeSpan.FromHours(49))
            {
                _days = 0;
            }
        }
    }
}

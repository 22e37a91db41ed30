/*
 * Keeps per-user statistics: one-time reward flags, counters, registration time, accumulated
 * online time and a smoothed frag/death rate per ship. Each change calls Modified, which marks
 * block 1 in the user's shared ModifiedBlocks. Read and Write serialize this data with an inner
 * journal version. Before user version 8 only the reward flags exist, and fields added later are
 * read only when the journal version allows.
 */
using System;
using Common.Nexus;
using Common.Objects;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Meghuman;
using TorriRex.Model.Types;

namespace TorriRex.Model
{
	public class UserJournal
	{
		public event Action<UserJournalCounter, int> OnIncCounter;
		public Bits32 ReceivedOneTimeRewards;

		public DateTime Registration { get; private set; }

		/// <summary>
		/// Saved time plus the time since construction or the last Read.
		/// </summary>
		public TimeSpan TotalOnline { get { return _timeInGame + (DateTime.UtcNow - _loginTime); } }

		private readonly ModifiedBlocks<User> _modified;
		/// <summary>
		/// One entry per enum value, indexed by the cast enum.
		/// </summary>
		private readonly int[] _counters = new int[EnumUtils.Length<UserJournalCounter>()];
		private readonly float[] _shipRates = new float[EnumUtils.Length<ShipId>()];

		private TimeSpan _timeInGame;
		private DateTime _loginTime;

		public bool HasPurchases
		{
			get { return Counter(UserJournalCounter.PurchasesMade) > 0; }
		}

		internal UserJournal(ModifiedBlocks<User> modified)
		{
			_modified = modified;			
			Registration = DateTime.UtcNow;
			_loginTime = DateTime.UtcNow;
		}

		/// <summary>
		/// Ship rates, registration and online time are not cleared here.
		/// </summary>
		internal void Reset() //не особо рабочее - для юнит тестов и редактора
		{
			ReceivedOneTimeRewards = new Bits32();
			_counters.Fill(0);
			Modified();
		}

		public void RemoveTutorialRewards()
		{
			ReceivedOneTimeRewards[(int) RewardReason.CompleteTutorialScene1] = false;
			ReceivedOneTimeRewards[(int) RewardReason.TutorialPresentPremium] = false;
			ReceivedOneTimeRewards[(int) RewardReason.CompleteTutorialScene2] = false;
			Modified();
		}

		public int Counter(UserJournalCounter id)
		{
			return _counters[(int) id];
		}

		public int Inc(UserJournalCounter id)
		{
			int result = ++_counters[(int) id];
			Modified();
			// Subscribers get the new value after the change is marked.
			if (OnIncCounter != null) OnIncCounter(id, result);

			return result;
		}

		public float ShipRate(ShipId ship)
		{
			return _shipRates[(int) ship];
		}

		public void UpdateShipRate(ShipId ship, int frags, int deaths)
		{
			// A battle with no frags and no deaths leaves the rate unchanged, avoiding a division
			// by zero.
			if (frags + deaths == 0) return;

			const float learnFactor = 0.3f;
			float battleRate = (float) (frags - deaths) / (frags + deaths);
			// Moving average. For example, rate 0.5 and a battle of 0 frags and 2 deaths (-1)
			// gives 0.5 × 0.7 − 0.3 = 0.05. Starting from 0, the rate stays within −1..1.
			_shipRates[(int) ship] = _shipRates[(int) ship] * (1 - learnFactor) + battleRate * learnFactor;

			Modified();
		}

		public PlayerJournalStats MakePlayerJournalStats()
		{
			return new PlayerJournalStats()
			{
				BattlesStarted = Counter(UserJournalCounter.BattlesStarted),
				BattlesFinished = Counter(UserJournalCounter.BattlesFinished),
			};
		}

		public void Read(int version, ByteReader reader)
		{
			if (version < 8)
			{
				ReceivedOneTimeRewards = new Bits32(reader.Read7BitEncodedInt());
			}
			else
			{
				// The field order here must match Write.
				int journalVersion = reader.ReadInt8();
				ReceivedOneTimeRewards = new Bits32(reader.Read7BitEncodedInt());

				reader.ReadIntsWithLenToArray(_counters);
				if (journalVersion >= 1)
				{
					Registration = reader.ReadDateTime();
					_timeInGame = TimeSpan.FromTicks(reader.ReadInt64());
				}
				if (journalVersion >= 2)
					reader.ReadFloatsWithLenToArray(_shipRates);
			}
			// Online time restarts counting from load, so the saved total is not counted twice.
			_loginTime = DateTime.UtcNow;
		}

		public void Write(ByteWriter writer)
		{
			const int journalVersion = 2;
			writer.WriteInt8(journalVersion);
			writer.Write7BitEncodedInt(ReceivedOneTimeRewards.Data);
			writer.WriteInt32SWithLen(_counters);

			writer.WriteDateTime(Registration);
			// Stores TotalOnline, the loaded time plus this session, which Read loads back into
			// _timeInGame.
			writer.WriteInt64(TotalOnline.Ticks);
			writer.WriteFloatsWithLen(_shipRates);
		}

		private void Modified()
		{
			_modified.Set(1);
		}
	}
}

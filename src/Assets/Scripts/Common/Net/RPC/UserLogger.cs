/*
 * Records each IUser call as one text line added to a caller-supplied collection, and sends
 * nothing anywhere. Every method builds its line the same way. It starts with the prefix IUser.
 * and the method name, adds the bracketed user id when that id is not empty, then lists the
 * arguments in declaration order, comma-separated inside parentheses. Nothing is read back or
 * cleared, so the collection grows by one entry per call, and its owner decides when to inspect or
 * empty it. It implements the same interfaces as UserProxy, so a UserTee can pair the two to
 * record calls while they are sent.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Common.Nexus;
using Common.Net;
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TorriRex.Model.Protocol;

namespace TorriRex.Common.Net.RPC {
	public sealed class UserLogger : IUserBase, IUser {
		/// <summary>
		/// Every call adds to this collection and nothing here reads it. The caller holds the same
		/// reference and sees each added line.
		/// </summary>
		private ICollection<string> _feed;
		/// <summary>
		/// Written into each line in square brackets unless its Empty property is true.
		/// </summary>
		private ObjectId _id;

		/// <summary>
		/// Lines from this instance carry the id in brackets, as in IUser.EnterChat[id text](5),
		/// unless the id reports Empty.
		/// </summary>
		public UserLogger (ICollection<string> feed, ObjectId id) {
			_feed = feed;
			_id = id;
		}

		/// <summary>
		/// Leaves _id at its default value, so lines omit the bracket part only if that default
		/// reports Empty.
		/// </summary>
		public UserLogger (ICollection<string> feed) {
			_feed = feed;
		}

		/// <summary>
		/// Factory wrapper over the matching constructor; it adds no behaviour of its own.
		/// </summary>
		public static UserLogger Instantiate (ICollection<string> feed, ObjectId id) {
			return new UserLogger(feed, id);
		}

		/// <summary>
		/// Factory for a logger with no id, forwarding to the single-argument constructor.
		/// </summary>
		public static UserLogger Instantiate (ICollection<string> feed) {
			return new UserLogger(feed);
		}

		/// <summary>
		/// With an empty id, EnterChat(5) adds exactly the line IUser.EnterChat(5).
		/// </summary>
		public void EnterChat (int room) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.EnterChat");
			// Every method repeats this check. Only an id that is not empty adds the bracketed
			// block, so lines from different loggers can share one feed and still be told apart.
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(room);
			builder.Append(")");
			// Each call makes exactly one Add. If the feed is read-only, Add throws here and the
			// line is lost.
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The object casts select Append(object), which appends each value's ToString text.
		/// DateTime text follows the current culture.
		/// </summary>
		public void Mute (ObjectId victim, DateTime expires) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.Mute");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)victim);
			builder.Append(", ");
			// Both values are separated by a comma and a space, the same separator every method
			// uses.
			builder.Append((object)expires);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The int command goes through Append(int) and prints as a plain number; the victim prints
		/// through ToString.
		/// </summary>
		public void SendComplaint (int command, ObjectId victim) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.SendComplaint");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(command);
			builder.Append(", ");
			builder.Append((object)victim);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The whole NotificationData value becomes one argument, using whatever text its ToString
		/// returns.
		/// </summary>
		public void SetupNotification (NotificationData data) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.SetupNotification");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)data);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Arguments appear in the order the proxy writes them: credential type first, then
		/// receipt.
		/// </summary>
		public void Purchase (UserCredentialsType type, string receipt) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.Purchase");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)type);
			builder.Append(", ");
			// The string cast selects Append(string). A null receipt appends nothing and leaves an
			// empty slot, as in IUser.Purchase(X, ) where X is the type text.
			builder.Append((string)receipt);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// There are no arguments, so the line ends with empty parentheses, as in
		/// IUser.RequestAchieves().
		/// </summary>
		public void RequestAchieves () {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.RequestAchieves");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The parameter named id is the achievement argument, not the logger's _id, and it goes
		/// inside the parentheses.
		/// </summary>
		public void GiveAchieveReward (AchieveId id) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.GiveAchieveReward");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)id);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// localTime is printed via ToString, so the text depends on culture and does not show the
		/// DateTimeKind.
		/// </summary>
		public void Login (DateTime localTime) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.Login");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)localTime);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Three values are printed: ship, DateTime and TimeSpan. The TimeSpan uses its default
		/// text, such as 00:05:00.
		/// </summary>
		public void BuyRepair (ShipId shipId, DateTime when, TimeSpan serverDelta) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.BuyRepair");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)shipId);
			builder.Append(", ");
			builder.Append((object)when);
			builder.Append(", ");
			builder.Append((object)serverDelta);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// An enum argument prints its member name, or its number when the value matches no member.
		/// </summary>
		public void BuyPremium (PremiumOffer offerType) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.BuyPremium");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)offerType);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		public void BuyNewShip (ShipId shipId, bool buyForGold) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.BuyNewShip");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)shipId);
			builder.Append(", ");
			// Append(bool) writes True or False, so a gold purchase ends in , True).
			builder.Append(buyForGold);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Ship, ability, then the gold flag, which matches the proxy's write order.
		/// </summary>
		public void UpgradeAbility (ShipId shipId, AbilityId ability, bool buyForGold) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.UpgradeAbility");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)shipId);
			builder.Append(", ");
			builder.Append((object)ability);
			builder.Append(", ");
			builder.Append(buyForGold);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The short key prints as a plain signed number, such as -1.
		/// </summary>
		public void SaveHotKey (ShipId shipId, int entryId, short key) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.SaveHotKey");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)shipId);
			builder.Append(", ");
			builder.Append(entryId);
			builder.Append(", ");
			builder.Append(key);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// A null nick appends nothing, giving IUser.ChangeNick() for an empty id, which looks the
		/// same as an empty string.
		/// </summary>
		public void ChangeNick (string newNick) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.ChangeNick");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((string)newNick);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The weapon type prints as its enum text.
		/// </summary>
		public void ChangeWeaponType (WeaponType weaponType) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.ChangeWeaponType");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)weaponType);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Prints only the ship; the line is the same shape as SellShip's.
		/// </summary>
		public void ChangeCurrentShip (ShipId shipId) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.ChangeCurrentShip");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)shipId);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// parameterType is printed at its full value; the text form does not narrow it to a byte.
		/// </summary>
		public void UpgradeShip (ShipParameterType parameterType, ShipId shipId, bool buyForGold, int clientMoney) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.UpgradeShip");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)parameterType);
			builder.Append(", ");
			builder.Append((object)shipId);
			builder.Append(", ");
			builder.Append(buyForGold);
			builder.Append(", ");
			builder.Append(clientMoney);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Prints abil1 before abil2, which matches the proxy's write order.
		/// </summary>
		public void ChangeAbilitiesOrder (ShipId shipId, AbilityId abil1, AbilityId abil2) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.ChangeAbilitiesOrder");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)shipId);
			builder.Append(", ");
			builder.Append((object)abil1);
			builder.Append(", ");
			builder.Append((object)abil2);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Takes no arguments, so its line has the same empty-parentheses form as RequestAchieves.
		/// </summary>
		public void BuyShipSlot () {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.BuyShipSlot");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The single ship argument goes between the parentheses.
		/// </summary>
		public void SellShip (ShipId shipId) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.SellShip");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)shipId);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The login string is appended exactly as given; null gives an empty argument.
		/// </summary>
		public void ResetClient (string login) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.ResetClient");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((string)login);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The new tutorial state prints as its enum text.
		/// </summary>
		public void CompleteTutorialStage (TutorialState newState) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.CompleteTutorialStage");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)newState);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// reason prints as enum text and param as a plain int, as in IUser.GiveReward(X, 50).
		/// </summary>
		public void GiveReward (RewardReason reason, int param) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.GiveReward");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((object)reason);
			builder.Append(", ");
			builder.Append(param);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		public void RequestForFriendsInGame (int[] friendIds) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.RequestForFriendsInGame");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			// An int array's ToString does not list its contents, so this appends the type name
			// System.Int32[] and not the ids. A null array appends nothing.
			builder.Append((object)friendIds);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Takes no arguments; the line ends in ().
		/// </summary>
		public void RewindTutorial () {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.RewindTutorial");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// With an empty id, GiveDailyBonus(3, 10, 2) adds IUser.GiveDailyBonus(3, 10, 2).
		/// </summary>
		public void GiveDailyBonus (int dayNowOnClient, int daysOnClient, int friends) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.GiveDailyBonus");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(dayNowOnClient);
			builder.Append(", ");
			builder.Append(daysOnClient);
			builder.Append(", ");
			builder.Append(friends);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// The byte platform prints as its decimal value, from 0 to 255.
		/// </summary>
		public void DetailedTutorialStage (int stage, byte platform) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.DetailedTutorialStage");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(stage);
			builder.Append(", ");
			builder.Append(platform);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// condition and stackTrace are appended as they are, so a multi-line stack trace makes a
		/// multi-line feed entry.
		/// </summary>
		public void UserErr (string condition, string stackTrace) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.UserErr");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append((string)condition);
			builder.Append(", ");
			builder.Append((string)stackTrace);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// averageFps and platform both print as plain ints.
		/// </summary>
		public void Fps (int averageFps, int platform) {
			StringBuilder builder = new StringBuilder();
			builder.Append("IUser.Fps");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append((object)_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(averageFps);
			builder.Append(", ");
			builder.Append(platform);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}
	}
}

/*
 * Turns each IBattleActions call into one text line and adds it to a string collection the caller
 * supplies, so a run of actions can be recorded and read back instead of sent. Every method builds
 * the same shape, "IBattleActions.<Method>[<id>](<args>)". The bracketed id is written only when
 * the logger's ObjectId is not Empty, and several arguments are joined by ", ". The feed is the
 * only shared state: each call appends exactly one entry, in call order, and nothing here reads or
 * clears it.
 */
using System;
using System.Collections.Generic;

namespace TorriRex.Model.Battle.RPC
{
	using global::Common.Nexus;
	using global::Common.Geometry;
	using Types;
	using Config;

	public sealed class BattleActionsLogger: IBattleActions
	{
		/// <summary>
		/// Use this form when the actions belong to one object; that id is stamped into every line
		/// between square brackets.
		/// </summary>
		public BattleActionsLogger(ICollection<String> feed, ObjectId id)
		{
			_feed = feed;
			_id = id;
		}

		/// <summary>
		/// Leaves _id at its default value, so whether lines carry a bracketed id depends on what
		/// Empty reports for that default.
		/// </summary>
		public BattleActionsLogger(ICollection<String> feed)
		{
			_feed = feed;
		}

		public static BattleActionsLogger Instantiate(ICollection<String> feed, ObjectId id)
		{
			return new BattleActionsLogger(feed, id);
		}

		public static BattleActionsLogger Instantiate(ICollection<String> feed)
		{
			return new BattleActionsLogger(feed);
		}

		public void Shot(ShotInfo info)
		{
			// Worked example: with an id that prints as X and a ShotInfo that prints as S, the
			// entry is "IBattleActions.Shot[X](S)"; with an Empty id it is
			// "IBattleActions.Shot(S)".
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.Shot");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			// Append(object) uses the argument's ToString(), so the detail logged for info depends
			// entirely on ShotInfo's own formatting.
			sb.Append(info);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void Hit(HitInfo hitInfo)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.Hit");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(hitInfo);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void UseAbility(ShotInfo info)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.UseAbility");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(info);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void AbilityHit(HitInfo info)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.AbilityHit");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(info);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void Position(ObjectPosition position)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.Position");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(position);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void Move(MoveType type)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.Move");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			// Enum arguments append through ToString(), which gives the member name for a defined
			// value rather than its number.
			sb.Append(type);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void Collision(ObjectId anotherPlayerId, float force)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.Collision");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(anotherPlayerId);
			sb.Append(", ");
			// The float is formatted with the current culture, so the logged force can read 1.5 on
			// one machine and 1,5 on another.
			sb.Append(force);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void ShellExplosion(int shellId, Vector3Net pos)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.ShellExplosion");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(shellId);
			sb.Append(", ");
			sb.Append(pos);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void ConsumeMp(float mp, BarsChangeReason reason)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.ConsumeMp");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(mp);
			sb.Append(", ");
			sb.Append(reason);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void BotChangeState(ObjectId id, TowerState state)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.BotChangeState");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			// This id is the bot whose state changed; it is separate from the logger's own _id
			// shown in brackets.
			sb.Append(id);
			sb.Append(", ");
			sb.Append(state);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		public void ChangeWeaponType(WeaponType weaponType)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append("IBattleActions.ChangeWeaponType");
			if(!_id.Empty) {
				sb.Append("[");
				sb.Append(_id);
				sb.Append("]");
			}
			sb.Append("(");
			sb.Append(weaponType);
			sb.Append(")");

			_feed.Add(sb.ToString());
		}

		/// <summary>
		/// The logger only appends and never reads; the caller keeps the collection and reads the
		/// lines from it.
		/// </summary>
		private ICollection<String> _feed;
		private ObjectId _id;
	} // class BattleActionsLogger
} // namespace TorriRex.Model.Battle.RPC

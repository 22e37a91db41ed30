/*
 * Serializes each IBattleActions call into a byte payload and hands it to an IVoidInvoker,
 * together with a per-method number and the object id given at construction. Each method takes a
 * writer from ThisThread.Writer(), writes its arguments in a fixed order, then calls Invoke. The
 * receiving side must decode the same fields in the same order and dispatch on that number, which
 * runs from 1 to 11 in this class's method order.
 */
namespace TorriRex.Model.Battle.RPC
{
	using global::Common.Nexus;
	using global::Common.Net;
	using Model.Types;
	using TorriRex.Common.Net;


	public sealed class BattleActionsProxy: IBattleActions
	{
		public BattleActionsProxy(IVoidInvoker invoker, ObjectId id)
		{
			_invoker = invoker;
			_id = id;
		}

		public static BattleActionsProxy Instantiate(IVoidInvoker invoker, ObjectId id)
		{
			return new BattleActionsProxy(invoker, id);
		}

		#region IBattleActions implementation
		public void Shot(ShotInfo info)
		{
			var writer = ThisThread.Writer();
			{
				// Composite arguments go through the BattleActionsIo helpers, so ShotInfo's byte
				// layout is defined there, not here.
				BattleActionsIo.WriteShotInfo(writer, info);
			}

			// The first argument picks the action (1 = Shot) and the second is 1 in every method;
			// changing either breaks the match with whatever decodes the call.
			_invoker.Invoke(1, 1, _id, writer);
		}

		public void Hit(HitInfo hitInfo)
		{
			var writer = ThisThread.Writer();
			{
				BattleActionsIo.WriteHitInfo(writer, hitInfo);
			}

			_invoker.Invoke(2, 1, _id, writer);
		}

		public void UseAbility(ShotInfo info)
		{
			var writer = ThisThread.Writer();
			{
				BattleActionsIo.WriteShotInfo(writer, info);
			}

			_invoker.Invoke(3, 1, _id, writer);
		}

		public void AbilityHit(HitInfo info)
		{
			var writer = ThisThread.Writer();
			{
				BattleActionsIo.WriteHitInfo(writer, info);
			}

			_invoker.Invoke(4, 1, _id, writer);
		}

		public void Position(ObjectPosition position)
		{
			var writer = ThisThread.Writer();
			{
				BattleActionsIo.WriteObjectPosition(writer, position);
			}

			_invoker.Invoke(5, 1, _id, writer);
		}

		public void Move(MoveType type)
		{
			var writer = ThisThread.Writer();
			// The enum is narrowed to byte before 7-bit encoding: values 0–127 take one byte on
			// the wire, and 128–255 take two.
			writer.Write7BitEncodedInt((byte)type);

			_invoker.Invoke(6, 1, _id, writer);
		}

		public void Collision(ObjectId anotherPlayerId, float force)
		{
			var writer = ThisThread.Writer();
			{
				ObjectIdUtils.WriteObjectId(writer, anotherPlayerId);
				writer.WriteFloat(force);
			}

			_invoker.Invoke(7, 1, _id, writer);
		}

		public void ShellExplosion(int shellId, global::Common.Geometry.Vector3Net pos)
		{
			var writer = ThisThread.Writer();
			writer.Write7BitEncodedInt(shellId);
			Vector3NetUtils.WriteVector3Net(writer, pos);

			_invoker.Invoke(8, 1, _id, writer);
		}

		public void ConsumeMp(float mp, BarsChangeReason reason)
		{
			var writer = ThisThread.Writer();
			writer.WriteFloat(mp);
			writer.Write7BitEncodedInt((int)reason);

			_invoker.Invoke(9, 1, _id, writer);
		}

		public void BotChangeState(ObjectId id, TowerState state)
		{
			var writer = ThisThread.Writer();
			// The bot's id travels in the payload, while the _id passed to Invoke stays this
			// proxy's own object.
			ObjectIdUtils.WriteObjectId(writer, id);
			writer.Write7BitEncodedInt((byte)state);

			_invoker.Invoke(10, 1, _id, writer);
		}

		public void ChangeWeaponType(WeaponType weaponType)
		{
			var writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)weaponType);

			_invoker.Invoke(11, 1, _id, writer);
		}
		#endregion // IBattleActions implementation

		private IVoidInvoker _invoker;
		private ObjectId _id;
	} // class BattleActionsProxy
} // namespace TorriRex.Model.Battle.RPC

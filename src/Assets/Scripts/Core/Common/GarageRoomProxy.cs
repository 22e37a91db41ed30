/*
 * Forwards each IGarageRoom call with the same arguments to two implementations, always the first
 * pipe before the second. An exception from the first stops the call from reaching the second.
 */
using TorriRex.Model.Config;

namespace TorriRex.Common.Net.RPC {
	public sealed class GarageRoomIo {
		public GarageRoomIo() {
		}
	}

	public sealed class GarageRoomTee : TorriRex.Common.Net.RPC.IGarageRoom {
		public GarageRoomTee(IGarageRoom pipe1, IGarageRoom pipe2) {
			_pipe1 = pipe1;
			_pipe2 = pipe2;
		}

		public static GarageRoomTee Instantiate(IGarageRoom pipe1,
				IGarageRoom pipe2) {
			return new GarageRoomTee(pipe1, pipe2);
		}

		public void JoinByScene(TorriRex.Model.Config.GameScene scene,
				int bots, int baseRating) {
			_pipe1.JoinByScene(scene, bots, baseRating);
			_pipe2.JoinByScene(scene, bots, baseRating);
		}

		public void Fight() {
			_pipe1.Fight();
			_pipe2.Fight();
		}

		public void CancelFight() {
			_pipe1.CancelFight();
			_pipe2.CancelFight();
		}

		IGarageRoom _pipe1;
		IGarageRoom _pipe2;
	}
}

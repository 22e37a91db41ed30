/*
 * Bundles a room id, scene, end time and combat state, and renders all four as one brace-wrapped
 * line.
 */
using System;
using Common.Nexus;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;

namespace TorriRex.Common.Net {
	public struct JoinRoomData {
		public ObjectId Id;
		public GameScene Scene;
		public DateTime EndTime;
		/// <summary>Текущее состояние боя в случае реконнетка на бой.</summary>
		public CombatState CurrentState;

		/// <summary>
		/// Doubled braces emit literal braces, and EndTime is printed under the TimeForGame label.
		/// </summary>
		public override string ToString () {
			return string.Format("{{Id: {0}, Scene: {1}, TimeForGame: {2}, CurrentState: {3}}}", Id, Scene, EndTime, CurrentState);
		}
	}
}

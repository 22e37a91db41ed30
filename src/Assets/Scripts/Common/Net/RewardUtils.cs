/*
 * Declares extension methods to render and parse a Reward, but both throw NotSupportedException on
 * every call, whatever the input.
 */
using System;
using TorriRex.Model.Config;

namespace TorriRex.Common.Net {
	public static class RewardUtils {
		public static object RenderReward (this Reward reward) {
			throw new NotSupportedException();
		}

		public static Reward ParseReward (this object obj) {
			throw new NotSupportedException();
		}
	}
}

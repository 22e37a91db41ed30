/*
 * Pairs an event code with a byte-keyed parameter map.
 */
using System.Collections.Generic;

namespace TorriRex.Common.Net {
	public class EventData {
		public int Code;
		public Dictionary<byte, object> Parameters;
		
		public EventData (int code) {
			Code = code;
		}
		
		/// <summary>
		/// Throws if Parameters, which the constructor leaves unset, is null or lacks the key.
		/// </summary>
		public object this[byte key] {
			get {
				return Parameters[key];
			}
		}		
	}
}

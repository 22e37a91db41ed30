/*
 * Writes a quaternion as four floats in X, Y, Z, W order and reads them back in that same order.
 */
using Common.Geometry;
using Common.Nexus;

namespace TorriRex.Common.Net {
	public static class QuaternionNetUtils {
		public static void WriteQuaternionNet (this ByteWriter writer, QuaternionNet value) {
			writer.WriteFloat(value.X);
			writer.WriteFloat(value.Y);
			writer.WriteFloat(value.Z);
			writer.WriteFloat(value.W);
		}

		/// <summary>
		/// Object initializer assignments run top to bottom, so the reads happen in the order the
		/// writer used.
		/// </summary>
		public static QuaternionNet ReadQuaternionNet (this ByteReader reader) {
			return new QuaternionNet
			{
				X = reader.ReadFloat(),
				Y = reader.ReadFloat(),
				Z = reader.ReadFloat(),
				W = reader.ReadFloat(),
			};
		}
	}
}

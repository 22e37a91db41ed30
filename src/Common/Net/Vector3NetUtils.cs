/*
 * Extension methods that write and read a Vector3Net as three floats in X, Y, Z order; reads must
 * follow the same order as writes.
 */
using Common.Geometry;
using Common.Nexus;

namespace TorriRex.Common.Net
{
	public static class Vector3NetUtils
	{
		public static void WriteVector3Net(this ByteWriter writer, Vector3Net v)
		{
			writer.WriteFloat(v.X);
			writer.WriteFloat(v.Y);
			writer.WriteFloat(v.Z);
		}

		public static Vector3Net ReadVector3Net(this ByteReader reader)
		{
			var x = reader.ReadFloat();
			var y = reader.ReadFloat();
			var z = reader.ReadFloat();

			return new Vector3Net(x, y, z);
		}
	}
}

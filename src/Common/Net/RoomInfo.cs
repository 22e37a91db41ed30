/*
 * Data structs listing a room's members with rating and ship id; ToString prints them in braces,
 * the members through Output.Enumerable.
 */
using Common.Nexus;
using TorriRex.Model.Config;

namespace TorriRex.Common.Net
{
	public struct RoomInfo
	{
		public RoomMemberInfo[] Members;

		public override string ToString()
		{
			return string.Format("{{Members: {0}}}", Output.Enumerable(Members));
		}
	}

	public struct RoomMemberInfo
	{
		public int Rating;
		public ShipId Ship;

		public override string ToString()
		{
			return string.Format("{{Rating: {0}, Ship: {1}}}", Rating, Ship);
		}
	}
}

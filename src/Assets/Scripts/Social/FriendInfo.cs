/*
 * Immutable record of a friend's social id, current game scene and whether they are in a private
 * room.
 */
using TorriRex.Model.Config;

namespace UnityClient.Social
{
	public class FriendInfo
	{
		public FriendInfo(int socialId, GameScene scene, bool isInPrivateRoom)
		{
			SocialId = socialId;
			Scene = scene;
			IsInPrivateRoom = isInPrivateRoom;
		}

		public int SocialId { get; private set; }
		public GameScene Scene { get; private set; }
		public bool IsInPrivateRoom { get; private set; }
	}

}

using System;
using TorriRex.Common.Net;

namespace UnityClient.Social
{
    /// <summary>A social network the game runs in (VK, Odnoklassniki, Mail.ru): the player's id and sign-in key, friends, wall posts, payments.</summary>
    public interface ISocnet
    {
        Platform Type { get; }
        bool Ready { get; }
        string MySocialId { get; }
        string AuthKey { get; }
        string BaseUrl { get; }
        bool CanWallPost { get; }
        bool CanInviteFriend { get; }

        void GetMyInfo(SocialUtils.SocialInfo responseHandler);
        void GetUsersInfo(string[] socialIds, SocialUtils.SocialUsers responseHandler);
        void GetMyFriends(SocialUtils.SocialUsers responseHandler);
        void GetFriendsInApp(SocialUtils.SocialUsers responseHandler);
        void BuyLot(SocialBuyLot lot, Action onSuccess, Action onError);
        void DoPostWall(string text, string title, string imgUrl = null);
        void DoInviteFriend(string text);
    }
}

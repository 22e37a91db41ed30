/*
 * Holds inspector references for a friend row (photo, picture renderer, name and level labels,
 * join and invite buttons with their labels, and a private-room label) plus two label key
 * constants. It defines no methods.
 */
using UnityClient.Configs;
using UnityClient.Extensions;
using UnityClient.Lobby.Friends;
using UnityClient.Managers;
using UnityClient.Multiplayer.Battles;
using UnityClient.Photon;
using UnityEngine;
using Unity.Localization;

namespace UnityClient.GUI_Scripts.SelectLevel
{
    public class FriendEntry : MonoBehaviour
    {
        /// <summary>
        /// Label keys declared for the join and invite buttons.
        /// </summary>
        private const string JOIN_LABEL_CONFIG_KEY = "JoinButton";
        private const string INVITE_LABEL_CONFIG_KEY = "InviteButton";

        [SerializeField]
        private GameObject photoObj;
        [SerializeField]
        private MeshRenderer image;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel levelLabel;
        [SerializeField]
        private ActionButton joinButton;
        [SerializeField]
        private UILabel joinButtonLabel;
        [SerializeField]
        private ActionButton inviteButton;
        [SerializeField]
        private UILabel inviteButtonLabel;
        [SerializeField]
        private UILabel privateRoomLabel;
    }
}

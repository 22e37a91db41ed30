/*
 * Implements ISocnet for the Mail.ru social network on a web build. It calls page JavaScript
 * functions through Application.ExternalCall and receives the answers on a hidden GameObject. The
 * constructor creates that object with a MailruWrapper, which parses each JSON reply and passes
 * typed data to the manager's internal handlers. Each kind of request stores one callback that the
 * matching reply invokes, so a second request before the reply replaces the first callback. The
 * wrapper requests the user's own profile on Start, which sets Ready and MySocialId.
 */
using System;
using System.Collections.Generic;
using Common.Nexus.MiniJSON;
using TorriRex.Common.Net;
using UnityClient.Utility;
using UnityEngine;
using KvDict = System.Collections.Generic.Dictionary<string, object>;

namespace UnityClient.Social
{
    public class MailruManager : ISocnet
    {
        /// <summary>
        /// Name of the hidden wrapper object that receives the page's replies.
        /// </summary>
        private const string SocialManagerGameobject = "SocialJsWrapper";

        /// <summary>
        /// Cached after the first self reply; GetMyInfo then answers from it without calling the
        /// page.
        /// </summary>
        private SocialFriend               _selfInfo;
        private SocialUtils.SocialInfo     _getMyInfoHandler;
        private Action                     _buyLotHandlerSuccess;
        private Action                     _buyLotHandlerError;
        private SocialUtils.SocialUsers    _friendsInAppHandler;
        private SocialUtils.SocialUsers    _getUsersInfoHandler;
        private SocialUtils.SocialUsers    _friendsHandler;

        public MailruManager()
        {
            GameObject            managerGameobject = new GameObject(SocialManagerGameobject);
            MailruWrapper        wrapper = managerGameobject.AddComponent<MailruWrapper>();
            wrapper.ParentManager = this;

            // Hidden from the hierarchy and kept through scene loads, so replies still arrive
            // after scene changes.
            managerGameobject.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(managerGameobject);
        }

        public Platform Type { get { return Platform.MailRu; } }

        public bool Ready { get; private set; }

        public string MySocialId { get; private set; }

        public string BaseUrl { get { return "mail.ru"; } }

        public bool CanWallPost { get { return true; } }

        public bool CanInviteFriend { get { return true; } }

        public string AuthKey { get; private set; }

        /// <summary>
        /// Answers at once when the profile is cached; otherwise the handler waits for OnGetSelf. A
        /// null handler is allowed.
        /// </summary>
        public void GetMyInfo(SocialUtils.SocialInfo responseHandler)
        {
            if(_selfInfo != null)
            {
                if(responseHandler != null)
                {
                    responseHandler(_selfInfo);
                }
                return;
            }

            _getMyInfoHandler    = responseHandler;
            Application.ExternalCall("SocialGetSelf");
        }

        public void GetUsersInfo(string[] socialIds, SocialUtils.SocialUsers responseHandler)
        {
            _getUsersInfoHandler    = responseHandler;
            // Ids are joined with commas: {"1", "2"} becomes "1,2".
            string idString            = String.Join(",", socialIds);

            Application.ExternalCall("SocialGetUsers", idString);
        }

        public void GetMyFriends(SocialUtils.SocialUsers responseHandler)
        {
            _friendsHandler            = responseHandler;
            Application.ExternalCall("SocialGetMyFriends");
        }

        public void GetFriendsInApp(SocialUtils.SocialUsers responseHandler)
        {
            _friendsInAppHandler    = responseHandler;
            Application.ExternalCall("SocialGetAppUsers");
        }

        public void BuyLot(SocialBuyLot lot, Action onSuccess, Action onError)
        {
            _buyLotHandlerSuccess    = onSuccess;
            _buyLotHandlerError        = onError;

            // The order box gets the lot's enum value as its id, the enum name as its title, and a
            // cost of 1.
            Application.ExternalCall("SocialShowOrderBox", GetLotId(lot), GetLotName(lot), GetLotCost(lot));
        }

        public void DoPostWall(string text, string title, string imgUrl = null)
        {
            // Passes title before text, the reverse of this method's parameter order.
            Application.ExternalCall("SocialWallPost", title, text, imgUrl);
        }

        public void DoInviteFriend(string text)
        {
            Application.ExternalCall("SocialInviteBox", text);
        }

        private int GetLotId(SocialBuyLot lot)
        {
            return (int)lot;
        }

        private string GetLotName(SocialBuyLot lot)
        {
            return lot.ToString();
        }

        private int GetLotCost(SocialBuyLot lot)
        {
            return 1;
        }

		#region JS_HANDLERS

		// JS wrapper handlers:

		internal void OnInited(string myId)
		{
			// Sets Ready from a bare id and leaves _selfInfo empty, so GetMyInfo still asks the
			// page.
			Ready = true;
			MySocialId = myId;
		}

		internal void OnOrderSuccess()
		{
			Debug.Log("MailruManager.OnOrderSuccess");
			// Handlers stay stored after use, so a repeated reply calls the same handler again.
			if (_buyLotHandlerSuccess != null)
			{
				_buyLotHandlerSuccess();
			}
		}

		internal void OnOrderFail()
		{
			Debug.LogError("MailruManager.OnOrderFail");
			if (_buyLotHandlerError != null)
			{
				_buyLotHandlerError();
			}
		}

		internal void OnGetSelf(SocialFriend me)
		{
			// Caches the profile and marks the socnet ready, which lets Share.TryLogin use
			// MySocialId.
			Ready          = true;
			MySocialId = me.SocialId;

			_selfInfo = me;

			if (_getMyInfoHandler != null)
			{
				_getMyInfoHandler(me);
			}
		}

		internal void OnGetUsers(SocialFriend[] usersArray)
		{
			if (_getUsersInfoHandler != null)
			{
				_getUsersInfoHandler(usersArray);
			}
		}

		internal void OnGetAppUsers(SocialFriend[] appFriends)
		{
			if (_friendsInAppHandler != null)
			{
				_friendsInAppHandler(appFriends);
			}
		}

		internal void OnGetMyFriends(SocialFriend[] friends)
		{
			if (_friendsHandler != null)
			{
				_friendsHandler(friends);
			}
		}
		#endregion
	}

	/// <summary>
	/// Forwards the page's replies to ParentManager, which the manager's constructor assigns right
	/// after AddComponent.
	/// </summary>
	internal class MailruWrapper : MonoBehaviour
	{
		public MailruManager ParentManager;

		public void Start()
		{
			// Requests the user's own profile as soon as the wrapper starts, so Ready becomes true
			// without any caller asking.
			Application.ExternalCall("SocialGetSelf");
		}

		public void OnInited(string myId)
		{
			ParentManager.OnInited(myId);
		}

		/// <summary>
		/// The string argument is accepted and ignored.
		/// </summary>
		public void OnOrderSuccess(string tmp = null)
		{
			ParentManager.OnOrderSuccess();
		}
		
		public void OnOrderFail(string tmp = null)
		{
			ParentManager.OnOrderFail();
		}

		public void OnError(string message)
		{
			Debug.LogError("Social API error: " + message);
		}

		/// <summary>
		/// The reply must be a JSON object with a uid; otherwise nothing is forwarded and the raw
		/// data is logged.
		/// </summary>
		public void OnGetSelf(string jsonData)
		{
			var u = Json.Deserialize(jsonData) as KvDict;
			SocialFriend    friend = ConvertToSocialFriend(u);
			if(friend != null)
			{
				ParentManager.OnGetSelf(friend);
			}
			else
			{
				Debug.LogError("OnGetSelf. Wrong API data=" + jsonData);
			}
		}

		public void OnGetUsers(string jsonData)
		{
			SocialFriend[] friends = GetUsers(jsonData);

			if(friends != null)
			{
				ParentManager.OnGetUsers(friends);
			}
			else
			{
				Debug.LogError("OnGetUsers. Wrong API data=" + jsonData);
			}
		}

		public void OnGetMyFriends(string jsonData)
		{
			SocialFriend[]    friends = GetUsers(jsonData);

			if(friends != null)
			{
				ParentManager.OnGetMyFriends(friends);
			}
			else
			{
				Debug.LogError("OnGetUsers. Wrong API data=" + jsonData);
			}
		}

		public void OnGetAppUsers(string jsonData)
		{
			SocialFriend[] friends = GetUsers(jsonData);

			if(friends != null)
			{
				ParentManager.OnGetAppUsers(friends);
			}
			else
			{
				Debug.LogError("OnGetAppUsers. Wrong API data=" + jsonData);
			}
		}

		/// <summary>
		/// Returns null unless the JSON is an array. Entries that are not objects, or that lack a
		/// uid, become null elements, and the array is still returned.
		/// </summary>
		SocialFriend[] GetUsers(string jsonData)
		{
			SocialFriend[]            friends = null;
			var friendsArray = Json.Deserialize(jsonData) as List<object>;

			if(friendsArray != null)
			{
				friends = new SocialFriend[friendsArray.Count];
				for(int i = 0; i < friendsArray.Count; i++)
				{
					var u = friendsArray[i] as KvDict;
					friends[i] = ConvertToSocialFriend(u);
				}
			}

			return friends;
		}

		/// <summary>
		/// uid may be any JSON value and is converted to a string, so the number 42 becomes "42";
		/// the name and picture fields are cast to string.
		/// </summary>
		private SocialFriend ConvertToSocialFriend(KvDict d)
		{
			object id;
			if(d != null && d.TryGetValue("uid", out id))
			{
				return new SocialFriend(Platform.MailRu,
				                        id.ToString(),
				                        (string)DictionaryUtils.GetValueOrDefault(d, "first_name"),
				                        (string)DictionaryUtils.GetValueOrDefault(d, "last_name"),
				                        (string)DictionaryUtils.GetValueOrDefault(d, "pic"));
			}
			return null;
		}
	}
}

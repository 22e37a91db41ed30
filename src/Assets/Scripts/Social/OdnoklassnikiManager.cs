/*
 * Bridges the game to the OK social network running in a browser page. Each request method stores
 * its callback in a single field and calls a page JavaScript function through
 * Application.ExternalCall. The reply comes back as a string to the hidden OdnoklassnikiWrapper
 * component, which parses the JSON and forwards typed results to the manager's internal On*
 * methods. Those methods run the stored callback, so a newer request of the same kind replaces the
 * older callback before its reply arrives. The wrapper asks for the player's own profile as soon
 * as it starts, and that reply sets Ready, MySocialId and the cached profile used by GetMyInfo.
 */
using System;
using System.Collections.Generic;
using Common.Nexus;
using Common.Nexus.MiniJSON;
using TorriRex.Common.Net;
using UnityClient.Utility;
using UnityEngine;


namespace UnityClient.Social
{
    public class OdnoklassnikiManager: ISocnet
    {
        /// <summary>
        /// The wrapper's GameObject is created with this name; VkontakteManager uses the same
        /// string.
        /// </summary>
        private const string SocialManagerGameobject = "SocialJsWrapper";

        public Platform Type
        {
            get { return Platform.OK; }
        }

        public bool Ready { get; private set; }
        /// <summary>
        /// Cached own profile, set by OnGetSelf; once it is non-null, GetMyInfo answers without
        /// asking the page again.
        /// </summary>
        private SocialFriend _selfInfo;
        public string MySocialId { get; private set; }

        public string BaseUrl
        {
            get { return "ok.ru"; }
        }

        public bool CanWallPost { get { return true; } }
        public bool CanInviteFriend { get { return true; } }
        public string AuthKey { get; private set; }

        /// <summary>
        /// Callback slots, one per request kind: each Get or Buy call overwrites its slot, and the
        /// matching On* method invokes whatever is in it when the reply arrives, skipping null.
        /// </summary>
        private SocialUtils.SocialInfo _getMyInfoHandler;
        private Action _buyLotHandlerSuccess;
        private Action _buyLotHandlerError;
        private SocialUtils.SocialUsers _friendsInAppHandler;
        private SocialUtils.SocialUsers _getUsersInfoHandler;
        private SocialUtils.SocialUsers _friendsHandler;

        /// <summary>
        /// Creates a hidden GameObject carrying the wrapper and links the wrapper back here.
        /// DontDestroyOnLoad keeps the wrapper, and with it the reply path, alive across scene
        /// loads. Each construction creates another such object.
        /// </summary>
        public OdnoklassnikiManager()
        {
            var socialManagerGameObject = new GameObject(SocialManagerGameobject);
            var socialManager = socialManagerGameObject.AddComponent<OdnoklassnikiWrapper>();
            socialManager.ParentManager = this;
            socialManagerGameObject.hideFlags = HideFlags.HideInInspector;
            GameObject.DontDestroyOnLoad(socialManagerGameObject);
        }

        /// <summary>
        /// Answers at once from the cache when the profile is already known; otherwise it stores
        /// the callback and requests the profile. A null callback is allowed on both paths.
        /// </summary>
        public void GetMyInfo(SocialUtils.SocialInfo responseHandler)
        {
            if (_selfInfo != null)
            {            
                if (responseHandler != null)
                    responseHandler(_selfInfo);
            }
            else
            {
                _getMyInfoHandler = responseHandler;
                Application.ExternalCall("SocialGetSelf");
            }
        }

        public void GetUsersInfo(string[] socialIds, SocialUtils.SocialUsers responseHandler)
        {
            _getUsersInfoHandler = responseHandler;
            // The ids are sent as one comma-joined string, so {"1","2","3"} becomes "1,2,3". The
            // reply goes to whichever callback is in the slot when it arrives.
            var socialIdsString = string.Join(",", socialIds);
            Application.ExternalCall("SocialGetUsers", socialIdsString);
        }

        public void GetMyFriends(SocialUtils.SocialUsers responseHandler)
        {
            _friendsHandler = responseHandler;
            Application.ExternalCall("SocialGetMyFriends");
        }

        public void GetFriendsInApp(SocialUtils.SocialUsers responseHandler)
        {
            _friendsInAppHandler = responseHandler;
            Application.ExternalCall("SocialGetAppUsers");
        }

        public void BuyLot(SocialBuyLot lot, Action onSuccess, Action onError)
        {
            _buyLotHandlerSuccess = onSuccess;
            _buyLotHandlerError = onError;
            // Opens the platform's order box with the lot's numeric enum value, its enum name and
            // the cost from GetLotCost. OnOrderSuccess or OnOrderFail later runs the stored
            // callback.
            Application.ExternalCall("SocialShowOrderBox", GetLotId(lot), GetLotName(lot), GetLotCost(lot));
        }

        public void DoPostWall(string text, string title, string imgUrl = null)
        {
            // Arguments go to the page in the order title, text, image URL, which differs from
            // this method's parameter order.
            Application.ExternalCall("SocialWallPost", title, text, imgUrl);
        }

        public void DoInviteFriend(string text)
        {
            Application.ExternalCall("SocialInviteBox", text);
        }

        private int GetLotId(SocialBuyLot lot)
        {
            return (int)(lot);
        }
    
        private string GetLotName(SocialBuyLot lot)
        {
            return lot.ToString();
        }
    
        /// <summary>
        /// Returns 1 for every lot, whichever lot is passed.
        /// </summary>
        private int GetLotCost(SocialBuyLot lot)
        {
            return 1;
        }

        internal void OnInited(string myId)
        {
            // Sets Ready and the id from the initialisation reply; AuthKey is not touched here.
            Ready = true;
            MySocialId = myId;
        }
    
        internal void OnOrderSuccess()
        {
            Debug.Log("OdnoklassnikiManager.OnOrderSuccess");
            if (_buyLotHandlerSuccess != null)
            {
                _buyLotHandlerSuccess.Invoke();            
            }
        }

        internal void OnOrderFail()
        {
            Debug.LogError("OdnoklassnikiManager.OnOrderFail");
            if (_buyLotHandlerError != null)
            {
                _buyLotHandlerError.Invoke();            
            }
        }

        /// <summary>
        /// Reached from the wrapper after a profile reply, including the one requested in the
        /// wrapper's Start. It sets Ready and caches the profile before invoking the callback, so a
        /// GetMyInfo call made inside the callback is answered from the cache.
        /// </summary>
        internal void OnGetSelf(SocialFriend me)
        {
            Ready = true;
            MySocialId = me.SocialId;
            _selfInfo = me;
            if (_getMyInfoHandler != null)
            {
                _getMyInfoHandler(me);
            }
        }

        /// <summary>
        /// Forwards the parsed array as is; it can contain null entries for items the wrapper could
        /// not convert.
        /// </summary>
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
    }

    /// <summary>
    /// MonoBehaviour that receives the page's replies as strings. Its public methods parse them and
    /// call the manager's internal methods, and they log instead of forwarding when parsing fails.
    /// </summary>
    internal class OdnoklassnikiWrapper : MonoBehaviour
    {
        /// <summary>
        /// Set by the manager's constructor right after AddComponent; the handlers dereference it
        /// without a null check.
        /// </summary>
        public OdnoklassnikiManager ParentManager;

        public void Start()
        {
            // Requests the player's own profile at start-up, so Ready and MySocialId get filled
            // even if no caller asks.
            Application.ExternalCall("SocialGetSelf");
        }

        public void OnInited(string myId)
        {
            ParentManager.OnInited(myId);
        }

        /// <summary>
        /// The string parameter is accepted and ignored; only the success notice is forwarded.
        /// </summary>
        public void OnOrderSuccess(string tmp = null)
        {
            ParentManager.OnOrderSuccess();
        }

        public void OnOrderFail(string tmp = null)
        {
            this.ParentManager.OnOrderFail();
        }

        public void OnError(string message)
        {
            Debug.LogError("Social API error: " + message);
        }

        public void OnGetSelf(string jsonData)
        {
            // The deserialized value is cast with as, so anything that is not a JSON object
            // becomes null. ConvertToSocialFriend then returns null, which takes the error branch.
            var socialFriend = ConvertToSocialFriend(Json.Deserialize(jsonData) as Dictionary<string, object>);
            if (socialFriend != null)
            {
                ParentManager.OnGetSelf(socialFriend);
            }
            else
            {
                Debug.LogError("OnGetSelf. Wrong API data=" + jsonData);            
            }
        }

        public void OnGetUsers(string jsonData)
        {
            var friends = GetUsers(jsonData);
            if (friends != null)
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
            var friends = GetUsers(jsonData);
            if (friends != null)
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
            var friends = GetUsers(jsonData);
            if (friends != null)
            {
                ParentManager.OnGetAppUsers(friends);            
            }
            else
            {
                Debug.LogError("OnGetAppUsers. Wrong API data=" + jsonData);
            }
        }


        /// <summary>
        /// Returns null when the text is not a JSON array. An empty array yields a zero-length
        /// result that is still forwarded. Items that are not objects or lack a uid are kept as
        /// null entries, so indexes match the input: [{"uid":5},7] gives [friend 5, null].
        /// </summary>
        private SocialFriend[] GetUsers(string jsonData)
        {
            SocialFriend[] friends = null;
            var data = Json.Deserialize(jsonData) as List<object>;
            if (data != null)
            {
                friends = new SocialFriend[data.Count];
                for (int i = 0; i < data.Count; i++)
                {
                    friends[i] = ConvertToSocialFriend(data[i] as Dictionary<string, object>);
                }
            }
            return friends;
        }

        /// <summary>
        /// Requires a uid key, whose value is turned into text with ToString, so a numeric uid 5
        /// becomes "5". The name fields and pic50x50 are read through
        /// DictionaryUtils.GetValueOrDefault and cast to string, so a present non-string value
        /// makes the cast throw.
        /// </summary>
        private SocialFriend ConvertToSocialFriend(Dictionary<string, object> d)
        {
            if (d != null)
            {
                object uid;
                if (d.TryGetValue("uid", out uid))
                {
                    var name = (string)DictionaryUtils.GetValueOrDefault(d, "first_name");
                    var lastName = (string)DictionaryUtils.GetValueOrDefault(d, "last_name");
                    var photoUrl = (string)DictionaryUtils.GetValueOrDefault(d, "pic50x50");
                    return new SocialFriend(Platform.OK, uid.ToString(), name, lastName, photoUrl);
                }
            }
            return null;
        }
    }
}

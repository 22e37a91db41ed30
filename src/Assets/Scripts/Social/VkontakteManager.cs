/*
 * Bridges the game to the VK social network in a browser page, using the same pattern as
 * OdnoklassnikiManager. Request methods store a callback in a single slot and call a page
 * JavaScript function through Application.ExternalCall. The hidden VkontakteWrapper receives
 * string replies, parses the JSON and forwards typed results to internal On* methods that run the
 * stored callback. Here initialisation and the profile reply also deliver an auth key or access
 * token into AuthKey, and purchases identify lots by enum name. Cancellation arrives separately
 * from failure, and wall posts resolve the image argument to a photo code before posting.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Common.Nexus;
using Common.Nexus.MiniJSON;
using TorriRex.Common.Net;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Social
{
    public class VkontakteManager : ISocnet
    {
        private const string SocialManagerGameobject = "SocialJsWrapper";

        /// <summary>
        /// Maps an image file name, taken from the last segment of the path passed to DoPostWall,
        /// to the photo code sent with the post.
        /// </summary>
        private readonly Dictionary<string, string> _wallPostImages = new Dictionary<string, string>
        {
            { "wallpost.jpg", "photo66835121_389561453" }
        };

        public Platform Type
        {
            get { return Platform.VK; }
        }

        public bool Ready { get; private set; }
        private SocialFriend _selfInfo;
        public string MySocialId { get; private set; }

        public string BaseUrl
        {
            get { return "vk.com"; }
        }

        public bool CanWallPost { get { return true; } }
        public bool CanInviteFriend { get { return true; } }
        public string AuthKey { get; private set; }

        /// <summary>
        /// Single callback slot per request kind; a repeated request replaces the earlier callback
        /// before its reply arrives.
        /// </summary>
        private SocialUtils.SocialInfo _getMyInfoHandler;
        private Action _buyLotHandlerSuccess;
        private Action _buyLotHandlerError;
        private SocialUtils.SocialUsers _friendsInAppHandler;
        private SocialUtils.SocialUsers _getUsersInfoHandler;
        private SocialUtils.SocialUsers _friendsHandler;

        /// <summary>
        /// Creates the hidden, scene-persistent GameObject holding the wrapper and links the
        /// wrapper back to this manager.
        /// </summary>
        public VkontakteManager()
        {
            var socialManagerGameObject = new GameObject(SocialManagerGameobject);
            var socialManager = socialManagerGameObject.AddComponent<VkontakteWrapper>();
            socialManager.ParentManager = this;
            socialManagerGameObject.hideFlags = HideFlags.HideInInspector;
            GameObject.DontDestroyOnLoad(socialManagerGameObject);
        }

        /// <summary>
        /// Returns the cached profile immediately when present; otherwise the callback waits for
        /// OnGetSelf.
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
            // Only the lot's enum name goes to the page, so gold2 is sent as "gold2". The result
            // arrives through OnOrderSuccess, OnOrderFail or OnOrderCancel.
            Application.ExternalCall("SocialShowOrderBox", GetLotId(lot));
        }

        public void DoPostWall(string text, string title, string imgUrl = null)
        {
            // Resolves imgUrl to a photo code. A value already shaped like photo123_456 is used
            // unchanged; otherwise the text after the last slash is looked up in _wallPostImages,
            // so a path ending in /wallpost.jpg picks up its mapped code. A name with no slash, or
            // whose only slash is at index 0, is not looked up. When nothing resolves, an error is
            // logged and the post is still sent with a null image code.
            string imgCode = null;
            if (imgUrl != null)
            {
                var photoTemplate = new Regex(@"^photo\d+_\d+$");
                if (photoTemplate.Match(imgUrl).Success)
                {
                    imgCode = imgUrl;
                }
                else
                {
                    //check file name from full path
                    var slashPos = imgUrl.LastIndexOf('/');
                    if (slashPos > 0)
                    {
                        var imgName = imgUrl.Substring(slashPos + 1);
                        if (_wallPostImages.ContainsKey(imgName))
                        {
                            imgCode = _wallPostImages[imgName];
                        }
                    }

                    if (imgCode == null)
                    {
                        Debug.LogErrorFormat("Undefined image=\"{0}\" at VK wall post", imgUrl);
                    }
                }
            }
            // The title argument is not passed to the page; only the text and the resolved code
            // are.
            Application.ExternalCall("SocialWallPost", text, imgCode);
        }

        public void DoInviteFriend(string text)
        {
            // The text argument is not passed; the page's invite box is called without arguments.
            Application.ExternalCall("SocialInviteBox");
        }

        private string GetLotId(SocialBuyLot lot)
        {
            return lot.ToString();
        }

        /// <summary>
        /// Expects at least two ';'-separated fields, id first and auth key second, so "42;abc"
        /// gives MySocialId "42" and AuthKey "abc". Further fields are ignored. A string with no
        /// ';' throws IndexOutOfRangeException before Ready is set.
        /// </summary>
        internal void OnInited(string s)
        {
            var values = s.Split(';');
            MySocialId = values[0];
            AuthKey = values[1];
            Ready = true;
        }
    
        internal void OnOrderSuccess(int orderId)
        {
            Debug.Log("VkontakteManager.OnOrderSuccess orderId=" + orderId);
            if (_buyLotHandlerSuccess != null)
            {
                _buyLotHandlerSuccess.Invoke();            
            }
        }

        /// <summary>
        /// Failure and cancellation both run the same error callback, so the caller sees them
        /// alike; only the log line differs.
        /// </summary>
        internal void OnOrderFail(int errorCode)
        {
            Debug.LogError("VkontakteManager.OnOrderFail errorCode=" + errorCode);
            if (_buyLotHandlerError != null)
            {
                _buyLotHandlerError.Invoke();            
            }
        }

        internal void OnOrderCancel()
        {
            Debug.Log("VkontakteManager.OnOrderCancel");
            if (_buyLotHandlerError != null)
            {
                _buyLotHandlerError.Invoke();            
            }
        }

        /// <summary>
        /// Stores the profile, id and access token and sets Ready before running the callback, so
        /// the callback already sees the new state.
        /// </summary>
        internal void OnGetSelf(SocialFriend me, string accessToken)
        {
            Ready = true;
            MySocialId = me.SocialId;
            AuthKey = accessToken;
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
    }

    /// <summary>
    /// Receives the page's replies. It parses the order id, reads an access token stored beside the
    /// profile fields, and expects id and photo_50 keys in user objects.
    /// </summary>
    internal class VkontakteWrapper : MonoBehaviour
    {
        public VkontakteManager ParentManager;

        public void Start()
        {
            // Requests the own profile at start-up, so Ready, MySocialId and AuthKey are filled
            // even if no caller asks.
            Application.ExternalCall("SocialGetSelf");
        }

        public void OnInited(string myId)
        {
            ParentManager.OnInited(myId);
        }

        public void OnOrderSuccess(string orderIdStr)
        {
            int orderId;
            // An order id that is not a valid int, such as "abc" or a value beyond the int range,
            // is logged and replaced by 0; success is still reported.
            if (!Int32.TryParse(orderIdStr, out orderId))
            {
                this.LogError("cant parse orderid from string {0}, expected int value", orderIdStr);
                orderId = 0;
            }
            ParentManager.OnOrderSuccess(orderId);
        }

        public void OnOrderFail(int errorCode)
        {
            this.ParentManager.OnOrderFail(errorCode);
        }

        /// <summary>
        /// The int argument is ignored.
        /// </summary>
        public void OnOrderCancel(int tmp)
        {
            this.ParentManager.OnOrderCancel();
        }

        public void OnError(string message)
        {
            Debug.LogError("Social API error: " + message);
        }

        public void OnGetSelf(string jsonData)
        {
            var d = Json.Deserialize(jsonData) as Dictionary<string, object>;
            var socialFriend = ConvertToSocialFriend(d);
            if (socialFriend != null)
            {
                // d is non-null here, because ConvertToSocialFriend returns null for a null
                // dictionary; the token is read from the same object as the profile fields.
                ParentManager.OnGetSelf(socialFriend, (string)DictionaryUtils.GetValueOrDefault(d, "access_token"));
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
        /// Returns null when the reply is not a JSON array, which makes callers log an error. An
        /// empty array is forwarded as a zero-length array, and items that cannot be converted stay
        /// as null entries at their index.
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
        /// Needs an id key whose value is turned into text, so a numeric 7 becomes "7". The names
        /// and photo_50 are fetched with DictionaryUtils.GetValueOrDefault and cast to string,
        /// which throws if a value is present but is not a string.
        /// </summary>
        private SocialFriend ConvertToSocialFriend(Dictionary<string, object> d)
        {
            if (d != null)
            {
                object uid;
                if (d.TryGetValue("id", out uid))
                {
                    var name = (string)DictionaryUtils.GetValueOrDefault(d, "first_name");
                    var lastName = (string)DictionaryUtils.GetValueOrDefault(d, "last_name");
                    var photoUrl = (string)DictionaryUtils.GetValueOrDefault(d, "photo_50");
                    return new SocialFriend(Platform.VK, uid.ToString(), name, lastName, photoUrl);
                }
            }
            return null;
        }
    }
}

// Stand-in for the Facebook SDK's FB: no Facebook user is signed in, so logins fail and every other call answers "not signed in"; a test may sign a user in with SignInForTest.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string NotSignedIn = "not signed in";

        private static string _userId;
        private static string _userName;
        private static string[] _friendIds = new string[0];
        private static int _lastId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Test hook: makes userId (named userName, with these Facebook friends) the user the device
        /// is signed in as, and signs it in. A null userId signs out and forgets the user.
        /// </summary>
        public static void SignInForTest(string userId, string userName, params string[] friendIds)
        {
            _userId = userId;
            _userName = userName;
            _friendIds = friendIds ?? new string[0];
            AccessToken.CurrentAccessToken = userId == null ? null : new AccessToken(userId);
        }

        /// <summary>
        /// The appId is ignored and nothing is contacted; the Facebook SDK sets up its platform
        /// client with that id.
        /// </summary>
        public static void Init(string appId, InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                EngineLoop.Post(() => onInitComplete());
        }

        /// <summary>
        /// Permissions are ignored and no login dialog opens, unlike the SDK, which asks the user
        /// on its login screen. Here login succeeds only for a user set by SignInForTest, and
        /// Cancelled is never set.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Answers "me" (id, name), "me/friends" (data: [{id}]), "{id}/picture" (a blank picture) and
        /// a POST to "me/photos" (id, post_id) for the signed-in user.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
        {
            // Answers come from this stub's own state with no network request; the SDK sends the
            // query to Facebook's Graph API.
            FacebookResult result = SignedInResult();
            if (result.Error == null)
            {
                string path = query.TrimStart('/').Split('?')[0];
                if (path == "me" && method == HttpMethod.GET)
                {
                    result.RawResult = JsonSerializer.Serialize(new { id = _userId, name = _userName });
                }
                else if (path == "me/friends" && method == HttpMethod.GET)
                {
                    List<object> friends = new List<object>();
                    foreach (string id in _friendIds)
                        friends.Add(new { id });
                    result.RawResult = JsonSerializer.Serialize(new { data = friends });
                }
                else if (path.EndsWith("/picture") && method == HttpMethod.GET)
                {
                    result.Texture = new Texture2D(50, 50);
                }
                else if (path == "me/photos" && method == HttpMethod.POST && formData != null)
                {
                    string id = NextId();
                    result.RawResult = JsonSerializer.Serialize(new { id, post_id = _userId + "_" + id });
                }
                else
                {
                    result.Error = "unsupported Graph API call: " + method + " " + query;
                }
            }
            Answer(callback, result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            // No request dialog opens, unlike the SDK, where the user picks the recipients.
            FacebookResult result = SignedInResult();
            if (result.Error == null)
                result.RawResult = JsonSerializer.Serialize(new { request = NextId(), to = to ?? new string[0] });
            Answer(callback, result);
        }

        /// <summary>
        /// The event is dropped; the SDK sends it to Facebook's app event logging.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                FacebookResult result = SignedInResult();
                if (result.Error == null)
                    result.RawResult = JsonSerializer.Serialize(new { didComplete = true });
                Answer(callback, result);
            }
        }

        private static void LogIn(FacebookDelegate<ILoginResult> callback)
        {
            FacebookResult result = new FacebookResult();
            if (_userId == null)
            {
                result.Error = NotSignedIn;
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(_userId);
                result.RawResult = JsonSerializer.Serialize(new { user_id = _userId });
            }
            Answer(callback, result);
        }

        private static FacebookResult SignedInResult()
        {
            return new FacebookResult { Error = IsLoggedIn ? null : NotSignedIn };
        }

        private static string NextId()
        {
            _lastId++;
            return _lastId.ToString();
        }

        private static void Answer<T>(FacebookDelegate<T> callback, FacebookResult result) where T : class, IResult
        {
            if (callback != null)
                EngineLoop.Post(() => callback(result as T));
        }
    }
}

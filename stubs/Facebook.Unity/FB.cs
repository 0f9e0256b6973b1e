// Sign-in stand-in for the Facebook SDK's FB class: one local user, answered from its own state, no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// HttpMethod here has only GET, while the SDK's enum also has POST and DELETE, so code that
    /// writes to the Graph cannot be built against this stub.
    /// </summary>
    public enum HttpMethod
    {
        GET
    }

    /// <summary>
    /// Signs in as LocalFacebookUser and answers the Graph paths the game asks for ("me",
    /// "me/friends"). Callbacks run inside the call. A session is kept in PlayerPrefs, so a
    /// later start finds it after Init, as the real SDK keeps its token on the device.
    /// </summary>
    public static class FB
    {
        private const string TokenKey = "FB.StandIn.AccessToken";
        private const string UserKey = "FB.StandIn.UserId";
        private static int lastRequestId;
        private static int lastPostId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            if (!IsInitialized)
            {
                IsInitialized = true;
                string token = PlayerPrefs.GetString(TokenKey, string.Empty);
                string userId = PlayerPrefs.GetString(UserKey, string.Empty);
                if (token != string.Empty && userId == LocalFacebookUser.Id)
                {
                    AccessToken.CurrentAccessToken = new AccessToken(token, userId);
                }
            }
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Grants every permission asked for and starts a session for the local user, behind a
        /// dialog. With the device offline it fails with a connection failure.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // The SDK's login dialog can end in a cancel or in declined permissions. Here the only
            // failure is being offline, and no path sets Cancelled, so a caller's cancel branch is
            // never reached from login.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                callback?.Invoke(Result.Failed("CONNECTION_FAILURE: CONNECTION_FAILURE"));
                return;
            }
            Dialog();
            string token = LocalFacebookUser.Id + ":" + Guid.NewGuid().ToString("N");
            AccessToken.CurrentAccessToken = new AccessToken(token, LocalFacebookUser.Id);
            PlayerPrefs.SetString(TokenKey, token);
            PlayerPrefs.SetString(UserKey, LocalFacebookUser.Id);
            string granted = string.Join(",", (permissions ?? Enumerable.Empty<string>()).Select(Json));
            callback?.Invoke(new Result("{\"user_id\":" + Json(LocalFacebookUser.Id) + ",\"access_token\":" + Json(token)
                + ",\"granted_permissions\":[" + granted + "],\"declined_permissions\":[]}"));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            PlayerPrefs.DeleteKey(TokenKey);
            PlayerPrefs.DeleteKey(UserKey);
        }

        /// <summary>
        /// Answers "me" and "me/friends" with the fields asked for (?fields=a,b) that the local user
        /// has; "limit" caps the friend list. Other paths, or no session, answer with an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            if (callback == null)
            {
                return;
            }
            if (!IsLoggedIn)
            {
                callback(Result.Failed("An active access token must be used to query the Graph."));
                return;
            }

            string[] parts = query.TrimStart('/').Split(new[] { '?' }, 2);
            Dictionary<string, string> args = new Dictionary<string, string>();
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    args[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
                }
            }
            string[] fields = args.ContainsKey("fields") ? args["fields"].Split(',') : new[] { "id", "name" };

            // The SDK sends the query to the Graph API over the network. This stub fills the
            // answer from LocalFacebookUser's fields instead and never reads the method argument.
            switch (parts[0].TrimEnd('/'))
            {
                case "me":
                    callback(new Result(Fields(fields, LocalFacebookUser.Id, LocalFacebookUser.Name, true)));
                    break;
                case "me/friends":
                    int limit;
                    if (!args.ContainsKey("limit") || !int.TryParse(args["limit"], out limit))
                    {
                        limit = 25;
                    }
                    IEnumerable<string> friends = LocalFacebookUser.Friends.Take(limit).Select(f => Fields(fields, f.Key, f.Value, false));
                    callback(new Result("{\"data\":[" + string.Join(",", friends) + "],\"summary\":{\"total_count\":"
                        + LocalFacebookUser.Friends.Count + "}}"));
                    break;
                default:
                    callback(Result.Failed("Unsupported Graph path: " + parts[0]));
                    break;
            }
        }

        /// <summary>
        /// Sends the request to the chosen friends; with nobody chosen it counts as cancelled.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // With no recipients the SDK shows its own friend selector. This stub shows nothing
            // and reports a cancel.
            List<string> recipients = (to ?? Enumerable.Empty<string>()).ToList();
            if (!IsLoggedIn || recipients.Count == 0)
            {
                callback?.Invoke(IsLoggedIn ? Result.Cancel() : Result.Failed("Not logged in."));
                return;
            }
            lastRequestId++;
            callback?.Invoke(new Result("{\"request\":" + Json(lastRequestId.ToString()) + ",\"to\":["
                + string.Join(",", recipients.Select(Json)) + "]}"));
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            if (!IsLoggedIn)
            {
                callback?.Invoke(Result.Failed("Not logged in."));
                return;
            }
            // The SDK's share dialog lets the user cancel. Here every logged-in call succeeds,
            // with a post id made from the local user's id and a counter.
            Dialog();
            lastPostId++;
            callback?.Invoke(new Result("{\"id\":" + Json(LocalFacebookUser.Id + "_" + lastPostId) + "}"));
        }

        /// <summary>
        /// A dialog over the game: as on a device, the app goes to the background while it shows.
        /// </summary>
        private static void Dialog()
        {
            Engine.Pause(true);
            Engine.Pause(false);
        }

        private static string Fields(string[] fields, string id, string name, bool me)
        {
            List<string> pairs = new List<string>();
            int space = name.LastIndexOf(' ');
            foreach (string field in fields)
            {
                string value = null;
                switch (field.Trim())
                {
                    case "id":
                        value = id;
                        break;
                    case "name":
                        value = name;
                        break;
                    case "first_name":
                        value = space > 0 ? name.Substring(0, space) : name;
                        break;
                    case "last_name":
                        value = space > 0 ? name.Substring(space + 1) : string.Empty;
                        break;
                    case "email":
                        value = me && LocalFacebookUser.Email != string.Empty ? LocalFacebookUser.Email : null;
                        break;
                    case "locale":
                        value = me ? LocalFacebookUser.Locale : null;
                        break;
                }
                if (value != null)
                {
                    pairs.Add(Json(field.Trim()) + ":" + Json(value));
                }
            }
            return "{" + string.Join(",", pairs) + "}";
        }

        private static string Json(string s)
        {
            StringBuilder sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.Append('"').ToString();
        }
    }
}

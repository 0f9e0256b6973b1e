using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.BaseObjects;
using EvleTra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Assets.Scripts.APIs
{
    /// <summary>
    /// The game server's HTTP calls. Each request runs as a coroutine of this singleton against
    /// LaunchManager.GetHTTPURL(), so every callback runs later on the main thread. Exactly one of
    /// the two callbacks runs. A failure hands over the server's "error" code, or "Conection Error"
    /// when no JSON answer came back.
    /// </summary>
    public class HTTPAPI : Singleton<HTTPAPI>
    {
        private const string ConnectionError = "Conection Error";

        private HTTPAPI()
        {
        }

        public void GetPort(string userId, Action<JObject> success, Action<string> error)
        {
            Get("port", new Dictionary<string, string> { { "user_id", userId } }, data => (JObject)data, success, error);
        }

        public void CheckActiveVersion(string platform, string version, Action<JObject> success, Action<string> error)
        {
            Get("version", new Dictionary<string, string> { { "platform", platform }, { "version", version } }, data => (JObject)data, success, error);
        }

        public void GetConfig(Action<Config> success, Action<string> error)
        {
            Get("parameters", new Dictionary<string, string>(), data => new Config(data), success, error);
        }

        /// <summary>
        /// Gifts are grouped into one tab when the server's config asks for it.
        /// </summary>
        public void GetItems(Action<GiftsCategory> success, Action<string> error)
        {
            Get("items", WithSession(new Dictionary<string, string>()), data => new GiftsCategory(data, Singleton<ConfigManager>.Instance.GroupGifts), success, error);
        }

        public void LoadIAPProducts(Action<ShopData> success, Action<string> error)
        {
            Get("iap_products", WithSession(new Dictionary<string, string>()), data => new ShopData(data), success, error);
        }

        /// <summary>
        /// The preset avatars the player may pick.
        /// </summary>
        public void GetAvatars(Action<AvatarData> success, Action<string> error)
        {
            Get("avatars", WithSession(new Dictionary<string, string>()), data => new AvatarData(data), success, error);
        }

        public void GetMyProfile(string userId, Action<Profile> success, Action<string> error)
        {
            Get("my_profile", WithSession(new Dictionary<string, string> { { "id", userId } }), data => new Profile(data), success, error);
        }

        public void GetProfile(string userId, Action<Profile> success, Action<string> error)
        {
            Get("profile", WithSession(new Dictionary<string, string> { { "id", userId } }), data => new Profile(data), success, error);
        }

        /// <summary>
        /// Sends every filter of the criteria that is set; a null filter is left out.
        /// </summary>
        public void GetCommunity(CommunityListCriteria criteria, Action<JArray> success, Action<string> error)
        {
            Get("community", WithSession(new Dictionary<string, string>(criteria.Parameters)), data => (JArray)data, success, error);
        }

        public void SearchCommunity(string name, int page, Action<JArray> success, Action<string> error)
        {
            Get("search", WithSession(new Dictionary<string, string> { { "name", name }, { "page", page.ToString() } }), data => (JArray)data, success, error);
        }

        /// <summary>
        /// invitedIds is the already-invited list as text, for example ['a','b'].
        /// </summary>
        public void GetInvitableFriends(string accessToken, string invitedIds, Action<JObject> success, Action<string> error)
        {
            WWWForm form = new WWWForm();
            form.AddField("access_token", accessToken);
            form.AddField("invited", invitedIds);
            Post("invitable_friends", form, data => (JObject)data, success, error);
        }

        public void UploadImage(string fileName, byte[] jpg, string userId, string sessionKey, Action<JObject> success, Action<string> error)
        {
            WWWForm form = new WWWForm();
            form.AddField("name", fileName);
            form.AddField("user_id", userId);
            form.AddField("sk", sessionKey);
            form.AddBinaryData("file", jpg, fileName + ".jpg", "image/jpeg");
            Post("upload_image", form, data => (JObject)data, success, error);
        }

        /// <summary>
        /// Answers the guest account already made for this device, if any.
        /// </summary>
        public void CheckDevice(string deviceId, Action<JObject> success, Action<string> error)
        {
            WWWForm form = new WWWForm();
            form.AddField("device_id", deviceId);
            Post("check_device", form, data => (JObject)data, success, error);
        }

        /// <summary>
        /// Answers the token that GuestRegister must send back.
        /// </summary>
        public void PreGuestRegister(Action<JObject> success, Action<string> error)
        {
            WWWForm form = new WWWForm();
            form.AddField("register", "guest");
            Post("pre_guest_register", form, data => (JObject)data, success, error);
        }

        public void GuestRegister(string id, string name, string token, string locale, Action<JObject> success, Action<string> error)
        {
            WWWForm form = new WWWForm();
            form.AddField("id", id);
            form.AddField("name", name);
            form.AddField("token", token);
            form.AddField("locale", locale);
            Post("guest_register", form, data => (JObject)data, success, error);
        }

        /// <summary>
        /// profile is the raw JSON text of the Facebook /me answer.
        /// </summary>
        public void FacebookRegister(string accessToken, string platform, string profile, Action<JObject> success, Action<string> error)
        {
            WWWForm form = new WWWForm();
            form.AddField("access_token", accessToken);
            form.AddField("platform", platform);
            form.AddField("profile", profile);
            Post("fb_register", form, data => (JObject)data, success, error);
        }

        /// <summary>
        /// The url is absolute, for example a CDN image.
        /// </summary>
        public void LoadImage(string url, Action<Sprite> success, Action<string> error)
        {
            StartCoroutine(DownloadSprite(url, 0, 0, success, error));
        }

        /// <summary>
        /// The profile id comes back with the sprite so a caller can drop a reply for an earlier
        /// profile. A picture larger than the requested size is scaled down to it.
        /// </summary>
        public void LoadAvatar(string profileId, string url, int width, int height, Action<Sprite, string> success, Action<string> error)
        {
            StartCoroutine(DownloadSprite(url, width, height, sprite => success(sprite, profileId), error));
        }

        private IEnumerator DownloadSprite(string url, int width, int height, Action<Sprite> success, Action<string> error)
        {
            if (string.IsNullOrEmpty(url))
            {
                error(ConnectionError);
                yield break;
            }
            WWW www = new WWW(url);
            yield return www;

            Texture2D texture = new Texture2D(2, 2);
            if (www.error != null || !texture.LoadImage(www.bytes))
            {
                error(www.error ?? ConnectionError);
                yield break;
            }
            if (width > 0 && height > 0 && (texture.width > width || texture.height > height))
            {
                TextureScale.Bilinear(texture, width, height);
            }
            success(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
        }

        /// <summary>
        /// Adds the signed-in player's id and session key, which stay null before login.
        /// </summary>
        private static Dictionary<string, string> WithSession(Dictionary<string, string> parameters)
        {
            string userId = null;
            if (Singleton<ProfileViewModel>.Instance.MyProfile != null)
            {
                userId = Singleton<ProfileViewModel>.Instance.MyProfile.Id;
            }
            else if (Singleton<UserManager>.Instance.Credentials != null)
            {
                userId = Singleton<UserManager>.Instance.Credentials.UserId;
            }
            parameters["user_id"] = userId;
            parameters["sk"] = Singleton<ProfileViewModel>.Instance.sessionKey;
            return parameters;
        }

        private void Get<T>(string path, Dictionary<string, string> parameters, Func<JToken, T> parse, Action<T> success, Action<string> error)
        {
            string query = string.Join("&", parameters.Where(p => p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)).ToArray());
            string url = Singleton<LaunchManager>.Instance.GetHTTPURL() + path + (query.Length > 0 ? "?" + query : string.Empty);
            StartCoroutine(Send(new WWW(url), parse, success, error));
        }

        private void Post<T>(string path, WWWForm form, Func<JToken, T> parse, Action<T> success, Action<string> error)
        {
            StartCoroutine(Send(new WWW(Singleton<LaunchManager>.Instance.GetHTTPURL() + path, form), parse, success, error));
        }

        /// <summary>
        /// The answer is parsed before any callback runs, so a body the model cannot read goes to
        /// the error callback, while an exception inside the success callback stays the caller's.
        /// </summary>
        private IEnumerator Send<T>(WWW www, Func<JToken, T> parse, Action<T> success, Action<string> error)
        {
            yield return www;

            JToken body = null;
            try
            {
                body = string.IsNullOrEmpty(www.text) ? null : JToken.Parse(www.text);
            }
            catch (JsonException)
            {
            }

            if (www.error != null || body == null)
            {
                JObject answer = body as JObject;
                error(answer != null && answer.Value<string>("error") != null ? answer.Value<string>("error") : ConnectionError);
                yield break;
            }

            T result;
            try
            {
                result = parse(body);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
                error(e.Message);
                yield break;
            }
            success(result);
        }
    }
}

/*
 * Wraps the Facebook SDK for login, profile fetch, logout and sharing. LoginFacebookAndGetProfile
 * stores the caller's callbacks, initializes the SDK if needed and logs in with read permissions.
 * It then requests /me and hands the raw IResult to success; each failure path calls fail with a
 * string. ShareScreen is a coroutine: it captures the screen at end of frame, scales it to fit
 * 960x540, encodes it as JPG and calls PostToWall. PostToWall uploads the image behind a loading
 * overlay, then opens a feed share built from a per-type template.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Assets.Scripts.BaseObjects;
using System.IO.Compression;
using Assets.Scripts.APIs;
using Newtonsoft.Json.Linq;

namespace EvleTra{
    public class FacebookManager : Singleton<FacebookManager> {
		/// <summary>
		/// Set by each LoginFacebookAndGetProfile call and read by HandleLoginResult and
		/// HandleMeResult. A second login started before the first finishes replaces the first
		/// caller's callbacks.
		/// </summary>
		private Action<object> success;
		private Action<object> fail;
		private static Action<string> mf;
		/// <summary>
		/// Each template is filled by string.Format with the profile name and the extraData values
		/// for its post type.
		/// </summary>
		private string gameWonTemplate = "{0} OkeyKolik'te oyunu kazanıp {1} altını kazandı";
		private string potWonTemplate = "{0} OkeyKolik'te okeyle bitip {1} altın kazandı ve {2} çanak kazandı";
		private string itemUpgradeTemplate = "{0} OkeyKolik'te {1} seviyesini yükseltip {2} kazandı";
		private string leaderboardRewardTemplate = "{0} OkeyKolik'te lig sıralamasında {1}. olup {2} elmas kazandı";
		private string levelupTemplate = "{0} OkeyKolik'te {1}. seviyeye ulaştı";
        private FacebookManager()
        {
        }
        public  void Destroy()
        {
        }
        public  void WakeUp()
        {
        }
		public void LoginFacebookAndGetProfile(Action<object> success,Action<object> fail){
			this.success = success;
			this.fail = fail;
			if(FB.IsInitialized){
				FBLogin();
			}else{
				// When the SDK needs initializing, FBLogin runs as the init callback.
				FB.Init(FBLogin, OnHideUnity);
			}
		}
		public void GetMyFacebookInfo(){
			FB.API("/me?fields=id,name,email,first_name,last_name,gender,locale,picture,timezone,cover", HttpMethod.GET, HandleMeResult);
		}
		public void LogoutFacebook(){
			if (FB.IsInitialized && FB.IsLoggedIn) {
				FB.LogOut();
			}
		}
		void FBLogin(){
			// An existing session skips the login dialog and goes straight to the profile request.
			if (FB.IsLoggedIn) {
				GetMyFacebookInfo ();
			} else {
				List<string> perms = new List<string>() {"public_profile", "email", "user_friends"};
				FB.LogInWithReadPermissions(perms, HandleLoginResult);
			}
		}
		private void HandleLoginResult(IResult result){
			if(result == null){
				// Checks run in order: a missing result, then an SDK error, then cancellation.
				// Each calls fail exactly once and stops.
				fail("Login Failed");
				return;
			}
			if (result.Error != null){
				fail(result.Error.ToString());
				return;
			}
			if(result.Cancelled){
				fail("cancelled");
				return;
			}
			GetMyFacebookInfo();
		}
		private void HandleMeResult(IResult result){
			// An empty or missing raw result counts as failure even when Error is null.
			if (result == null || result.RawResult == null || result.ToString() == string.Empty ||result.RawResult.ToString() == string.Empty)
			{
				fail("Me fail");
				return;
			}
			if (result.Error != null){
				fail("Facebook Profile Error : " + result.Error.ToString());
				return;
			}
			// Success receives the unparsed IResult, so callers read RawResult themselves.
			success(result);
		}
		void OnHideUnity(bool isGameShown){
        }

		/// <summary>
		/// The feed post links the uploaded image by fileName, so sharing starts only inside the
		/// upload callback. Nothing is posted if the session has ended by then. extraData must hold
		/// the keys each post type reads (gold; gold and pot; rank and gem; or level), or the dictionary lookup
		/// throws.
		/// </summary>
		public void PostToWall(string fileName,byte[] fileBytes,OKConstants.FBWallPostType postType,Dictionary<string,string> extraData){
			// The overlay goes up before the upload, and both upload callbacks remove it.
			showOverlay();
			HTTPAPI.Instance.UploadImage(fileName,fileBytes,ProfileViewModel.Instance.MyProfile.Id,ProfileViewModel.Instance.sessionKey,delegate(JObject obj) {
				hideOverylay();
				if (FB.IsInitialized && FB.IsLoggedIn) {
					WSAPI.Instance.IsFacebookPause = true;

					string message = string.Empty;
					string title = string.Empty;
					// A post type with no case here leaves title and message empty, but the share
					// is still opened.
					switch (postType) {
					case OKConstants.FBWallPostType.GameWon:
						message = string.Format (gameWonTemplate, ProfileViewModel.Instance.MyProfile.Name, extraData ["gold"]);
						title = string.Format ("{0} Oyunu Kazandı", ProfileViewModel.Instance.MyProfile.Name);
						break;
					case OKConstants.FBWallPostType.PotWon:
						title = string.Format ("{0} Okey Atarak Bitti", ProfileViewModel.Instance.MyProfile.Name);
						message = string.Format (potWonTemplate, ProfileViewModel.Instance.MyProfile.Name, extraData ["gold"], extraData ["pot"]);
						break;
					case OKConstants.FBWallPostType.LeaderboardReward:
						title = string.Format ("{0} İlk 3'e Girdi", ProfileViewModel.Instance.MyProfile.Name);
						message = string.Format (leaderboardRewardTemplate, ProfileViewModel.Instance.MyProfile.Name, extraData ["rank"], extraData ["gem"]);
						break;
					case OKConstants.FBWallPostType.LevelUp:
						title = string.Format ("{0} Seviye Yükseldi", ProfileViewModel.Instance.MyProfile.Name);
						message = string.Format (levelupTemplate, ProfileViewModel.Instance.MyProfile.Name, extraData ["level"]);
						break;
					}
						
					// The image link is built from fileName plus ".jpg", so it must match the name
					// given to UploadImage.
					FB.FeedShare(string.Empty,new Uri("https://fb.me/FACEBOOK_APP_LINK_ID"),title,string.Empty,message,new Uri("https://images.example/tmpimg/"+fileName+".jpg"),string.Empty,HandleShareResult);
				
					Debug.LogWarning("https://images.example/tmpimg/"+fileName+".jpg");
				}
			},delegate(string str) {
				hideOverylay();
				Debug.Log(str);
			});
		}
		private void HandleShareResult(IShareResult result)
		{
			// Every path just returns, so the caller never learns the share outcome.
			if (result == null || result.RawResult == null || result.ToString() == string.Empty ||result.RawResult.ToString() == string.Empty)
			{
				return;
			}
			if (result.Error != null){
				return;
			}
		}
		public IEnumerator ShareScreen (OKConstants.FBWallPostType postType,Dictionary<string,string> extraData) {
			// The name combines profile id, a minute-level timestamp and post type, so two shares
			// of the same type within one minute get the same name.
			var fileName = string.Format("{0}-{1}-{2}",ProfileViewModel.Instance.MyProfile.Id,System.DateTime.Now.ToString("dd-MM-yyyy-HH:mm"),postType.ToString());
			float now = Time.time;
			// Waiting for end of frame lets ReadPixels read the fully rendered frame.
			yield return new WaitForEndOfFrame();
			Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
			screenTexture.ReadPixels(new Rect (0, 0, Screen.width, Screen.height), 0, 0);
			screenTexture.Apply();
			double divVal = 2048.0 / 1536.0;
			float width = 960;
			float scaleHeight = 540f / Screen.height;
			float scaleWidth = 960f / Screen.width;
			// Uses the smaller ratio so the image fits inside 960x540. At 1920x1080 both ratios
			// are 0.5, giving 960x540. At 1440x1080 the ratios are 0.5 and 0.667, so 0.5 gives
			// 720x540.
			float scale = System.Math.Min(scaleHeight, scaleWidth);
			Debug.LogWarning(width + " - " + divVal);
			TextureScale.Bilinear(screenTexture, (int)(Screen.width * scale), (int)(Screen.height * scale));
			byte[] dataToSave = screenTexture.EncodeToJPG();
			PostToWall(fileName,dataToSave,postType,extraData);
		}

		public void showOverlay(){
			// The prefab is attached to the first Canvas found, and worldPositionStays false keeps
			// its canvas layout.
			GameObject overlay = Instantiate(Resources.Load("SceneActivityIndicator")) as GameObject;

				Canvas canvas = GameObject.FindObjectOfType (typeof(Canvas)) as Canvas;

					overlay.gameObject.transform.SetParent (canvas.transform, false);
		}
		public void hideOverylay()
		{
				// Removes only the first indicator found and does nothing when none exists.
				var overlay = GameObject.FindObjectOfType (typeof(SceneActivityIndicator)) as SceneActivityIndicator;
				if(overlay == null)
					return;
				// Destroy is deferred to the end of the frame, so deactivating and unparenting
				// first hides the indicator at once.
				overlay.gameObject.SetActive(false);
				overlay.gameObject.transform.SetParent(null);
				Destroy(overlay.gameObject);
				overlay = null;
		}
    }
}

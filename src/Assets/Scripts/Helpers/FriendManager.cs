/*
 * Keeps a local list of friend profiles in step with server notifications. Awake subscribes the
 * handlers first and then starts the load. For Facebook logins it fetches up to 500 Facebook
 * friend ids once the SDK is initialized and passes them to WSAPI.GetFriendsData; for other logins
 * it passes an empty array. setFriendsData replaces the list, and if no friend is online it asks
 * for pending friend requests, whose profiles are appended to the same list. Each attention post
 * also unsubscribes from the bulk friend-data and friend-request notifications, so later batches
 * of those are ignored.
 */
using System;
using System.Collections.Generic;
using EvleTra;
using UnityEngine;
using Assets.Scripts.BaseObjects;
using Newtonsoft.Json.Linq;
using Facebook.Unity;
using System.Linq;

namespace Assets.Scripts.Helpers{
    public class FriendManager : Singleton<FriendManager> {
        /// <summary>
        /// Holds both confirmed friends and pending-request profiles (DoesNeedAttention tells them
        /// apart by IsFriendRequest). setFriendsData swaps in a new instance, so don't cache a
        /// reference to this list.
        /// </summary>
        public List<Profile> Friends = new List<Profile>();

        public FriendManager()
        {
        }

        void Awake(){
            base.Awake();
			// Subscriptions come before any request is sent, so the server's reply can't arrive
			// unheard.
			subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendsDataReceived, setFriendsData);
			subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestsReceived, handleFriendRequests);
			subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestReceived, handleFriendRequest);
			subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestSent, friendRequestSent);
			subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestAccepted, handleAccept);
			subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRemoved, friendRemoved);

			if (UserManager.Instance.Credentials.LoginType == OKConstants.LoginType.Facebook) {
				if (!FB.IsInitialized) {
					FB.Init (FBInitilized);
				} else {
					FBInitilized();
				}
			} else {
				WSAPI.Instance.GetFriendsData(new JArray());
			}
        }

		private void friendRemoved(EvleTra.Notification obj)
		{
			Profile profile = (Profile)obj.Data;
			Friends.Remove(profile);
		}

		private void handleAccept(EvleTra.Notification obj)
		{
			Profile profile = (Profile)obj.Data;
			Friends.Add(profile);
		}

		private void friendRequestSent(EvleTra.Notification obj)
		{
			FriendRequest friendRequest = (FriendRequest)obj.Data;

			// Adds only when the server reports the pair as friends and no entry with that Id
			// exists yet, which keeps duplicates out of the list.
			if((friendRequest.Status == "already_friend" || friendRequest.Status == "added_friend") && !IsFriend(friendRequest.Friend.Id)){
				Friends.Add(friendRequest.Friend);
			}
		}

		public void WakeUp(){
			
		}

		public bool IsFriend(string userId){
			// Null entries are skipped, and the match is on Id rather than on the instance.
			return Friends.Where(p=>p!=null && p.Id == userId).ToList().Count > 0;
		}

		void FBInitilized () {
			FB.API ("me/friends?fields=id&limit=500", HttpMethod.GET, handleFriends);
		}

		void handleFriends (IResult result)
		{
			// On error no friend-data request is sent, so setFriendsData does not run for this
			// login.
			if (result.Error == null) {
				var response = JObject.Parse(result.RawResult.ToString());
				var data = response.Value<JArray>("data");
				JArray friendFBIds = new JArray();
				// Collects each entry's id token, e.g. data [{id:"1"},{id:"2"}] gives ["1","2"].
				for (int i = 0; i < data.Count; i++) {
					var friend = JObject.Parse(data[i].ToString());
					friendFBIds.Add(friend["id"]);
				}
				WSAPI.Instance.GetFriendsData(friendFBIds);
			}
		}
		void handleFriendRequests(EvleTra.Notification notification){
			FriendRequests requests = (FriendRequests)notification.Data;
			// An empty batch leaves the list alone and posts nothing.
			if(requests.Data.Length > 0){
				Friends.AddRange(requests.Data);
				PostFriendsNeedAttentionNotification(null);
			}
		}
		void setFriendsData (EvleTra.Notification notification) {
			FriendsData friendsData = (FriendsData)notification.Data;
			// Copies the array into a fresh list, dropping any earlier entries, including appended
			// requests.
			Friends = new List<Profile>(friendsData.Friends);
			// Online-friend alerts are wired only after the first friend data arrives.
			subscribeToNotificationWithSelector (OKConstants.NotificationType.FriendLoggedIn, PostFriendsNeedAttentionNotification);
			if(friendsData.Friends.Length > 0){
					for (int i = 0; i < friendsData.Friends.Length; i++) {
					Profile profile = friendsData.Friends[i];
						if (profile.isOnline) {
							PostFriendsNeedAttentionNotification(null);
							// Returns at the first online friend and skips GetFriendRequests. For
							// example, with [offline, online] one attention post is sent and no
							// requests are fetched.
							return;
						}
					}
			}
			WSAPI.Instance.GetFriendRequests();
		}

		void handleFriendRequest (EvleTra.Notification not)
		{
			Profile friendProfile = ((Profile)not.Data);
			// A null profile still shows a generic message and still posts attention.
			if(friendProfile != null){
				Friends.Add(friendProfile);
				InfoMessageManager.Instance.DisplayInfoMessage(string.Format("{0} sana arkadaşlık isteği gönderdi",friendProfile.Name),OKConstants.InfoMessageType.InGameWarning,null);
			}else{
				InfoMessageManager.Instance.DisplayInfoMessage("Yeni bir arkadaşlık isteğin var",OKConstants.InfoMessageType.InGameWarning,null);
			}
			PostFriendsNeedAttentionNotification(null);
		}
		void PostFriendsNeedAttentionNotification(EvleTra.Notification not){
			NotificationCenter.Instance.PostNotification(this,OKConstants.NotificationType.FriendsNeedAttention);
			// Runs on the dispatcher, so the unsubscription lands after this call returns.
			UnityThreadHelper.Dispatcher.Dispatch(
				() => { 
					unSubscribe(OKConstants.NotificationType.FriendRequestsReceived);
					unSubscribe(OKConstants.NotificationType.FriendsDataReceived);
				}
			);
		}
        public void DoesNeedAttention(){
            // An empty or null list posts nothing.
            if(Friends == null || Friends.Count == 0)
                return;

            int friendRequestCount = Friends.Where(p=>p.IsFriendRequest).Count();
            int onlineCount = Friends.Where(p => p.isOnline).Count();

            if(friendRequestCount > 0 || onlineCount > 0)
                PostFriendsNeedAttentionNotification(null);
        }
    }
}

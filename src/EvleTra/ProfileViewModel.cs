/*
 * Keeps the logged-in player's profile, extra profile data, blocked-user list and current room in
 * one singleton, and updates them from notifications. WakeUp registers one handler per
 * notification type. Each handler casts the notification's Data to the payload it expects, adjusts
 * MyProfile, and reports coin and gem flows to GameAnalyticsManager as sources or sinks. Many
 * handlers then post ProfileChanged with MyProfile so listeners can refresh. The login handler
 * asks WSAPI for the profile, and the profile response replaces MyProfile and wakes
 * LevelUpManager, so handlers that touch MyProfile depend on that response having arrived first.
 */
using System.Collections.Generic;
using UnityEngine;
using EvleTra;
using OKConstants;
using Newtonsoft.Json.Linq;
using System;
using Assets.Scripts.Helpers;

namespace EvleTra{
	public class ProfileViewModel : Assets.Scripts.BaseObjects.Singleton<ProfileViewModel>
	{
		private ProfileViewModel(){}

		public Profile MyProfile { get; set; }
		public ProfileExtra ProfileExtra { get; set; }
		public List<string> BlockedUsers { get; set; }
		/// <summary>
		/// -1 means no room. LeftRoom resets it to this value, and the join, quick-play and
		/// last-seat handlers overwrite it.
		/// </summary>
		public int RoomId = -1;
		public int TableId = -1;
		/// <summary>
		/// Set from the login payload in GetProfile before the profile request is sent.
		/// </summary>
		public string sessionKey;
		/// <summary>
		/// Written on every GameOver notification: true only when the game-over player is this
		/// client.
		/// </summary>
		public bool HasWonLastGame = false;

		/// <summary>
		/// Listen to notifications
		/// </summary>
		public void WakeUp(){
			// GetProfile runs only if this subscription exists when LoggedIn is posted, and it is
			// the step that requests the profile the other handlers update.
			this.subscribeToNotificationWithSelector(NotificationType.LoggedIn, GetProfile);
			this.subscribeToNotificationWithSelector (NotificationType.ProfileReceived, UpdateProfile);
			this.subscribeToNotificationWithSelector (NotificationType.StartGame, GameStarted);
			this.subscribeToNotificationWithSelector (NotificationType.GameOver, GameEnded);
			this.subscribeToNotificationWithSelector (NotificationType.IAPurchase , Purchased);
			this.subscribeToNotificationWithSelector (NotificationType.StorePurchase , Purchased);
			this.subscribeToNotificationWithSelector (NotificationType.DailyBonusClaimed, Claimed);
			this.subscribeToNotificationWithSelector (NotificationType.BannerRewardClaimed, BannerClaimed);
			this.subscribeToNotificationWithSelector (NotificationType.BreakPotData, PotBroken);
			this.subscribeToNotificationWithSelector (NotificationType.ItemSelected, ItemSelected);
			this.subscribeToNotificationWithSelector (NotificationType.UpgradeItemData, ItemUpgraded);
			this.subscribeToNotificationWithSelector (NotificationType.ConvertGemDataReceived, ConvertGemDataReceived);
			this.subscribeToNotificationWithSelector (NotificationType.ReceivedGift, ReceivedGift);
			this.subscribeToNotificationWithSelector (NotificationType.SendGiftResult, SendGiftResult);
			this.subscribeToNotificationWithSelector (NotificationType.JoinedRoom , JoinedRoom);
			this.subscribeToNotificationWithSelector (NotificationType.LeftRoom , LeftRoom);
			this.subscribeToNotificationWithSelector (NotificationType.QuickPlayResult , QuickPlayed);
			this.subscribeToNotificationWithSelector (NotificationType.GoLastSeat , GoLastSeat);
			this.subscribeToNotificationWithSelector (NotificationType.InviteFriendsResultReceived , HandleInviteFriendsResult);
			this.subscribeToNotificationWithSelector (NotificationType.SevenDaysBonusClaimResult , ClaimResultRecieved);
			this.subscribeToNotificationWithSelector(NotificationType.ProfileExtraReceived, ProfileExtraReceived);
			this.subscribeToNotificationWithSelector(NotificationType.ProfileBlockedReceived, ProfileBlockedReceived);
			this.subscribeToNotificationWithSelector(NotificationType.UserBlocked, UserBlocked);
			this.subscribeToNotificationWithSelector(NotificationType.UserUnblocked, UserUnblocked);
			Assets.Scripts.BaseObjects.Singleton<PrivateChatManager>.Instance.WakeUp();
		}

		void UserUnblocked (Notification not)
		{
			// Data is turned into the id with ToString. BlockedUsers must already have been built
			// by ProfileBlockedReceived, and Remove leaves the list unchanged when the id is
			// absent.
			string user_id = not.Data.ToString();
			BlockedUsers.Remove(user_id);
		}

		void UserBlocked (Notification not)
		{
			string user_id = not.Data.ToString();
			// Add does not check for duplicates, so blocking the same id twice stores it twice,
			// and one unblock then leaves a copy behind.
			BlockedUsers.Add(user_id);
		}

		void ProfileBlockedReceived (Notification obj)
		{
			JArray blocked_list = (JArray)obj.Data;
			// Rebuilt from scratch on every list message, so earlier local blocks and unblocks are
			// replaced by the received list.
			BlockedUsers = new List<string>();
			for (var i = 0; i < blocked_list.Count; i++) {
				BlockedUsers.Add(blocked_list.GetItem(i).Value<string>());
			}
		}

		void ItemUpgraded (Notification obj)
		{
			UpgradeItemData upgradeData = (UpgradeItemData)obj.Data;
			// The cost is read from LowLevel and deducted locally. Only coin and gem costs are
			// handled, yet ProfileChanged is posted whatever the cost type.
			if(upgradeData.LowLevel.UpgradeCostType == Currency.Coin){
				MyProfile.Coin -= upgradeData.LowLevel.UpgradeCost;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin ,upgradeData.LowLevel.UpgradeCost,"upgrade"
					,"" + upgradeData.LowLevel.Id);
			}
			if(upgradeData.LowLevel.UpgradeCostType == Currency.Gem){
				MyProfile.Gem -= upgradeData.LowLevel.UpgradeCost;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Gem, upgradeData.LowLevel.UpgradeCost,"upgrade"
					,"" + upgradeData.LowLevel.Id);
			}
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}


		void ClaimResultRecieved (Notification notification)
		{
			var onlineReward = (SevenDayRewardResult)notification.Data;
			// When error is set nothing changes and no ProfileChanged is posted. Reward types are
			// matched as lowercase strings, and an item reward counts only when its category is
			// Pot, which adds one to PotItems.
			if(!onlineReward.error){
				if(onlineReward.reward.type == "coin") {
					MyProfile.Coin += onlineReward.reward.amount;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin ,onlineReward.reward.amount,"seven_day","reward");
				}
				if(onlineReward.reward.type == "gem") {
					MyProfile.Gem += onlineReward.reward.amount;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Gem ,onlineReward.reward.amount,"seven_day","reward");
				}
				if(onlineReward.reward.type == "item" && ((Item)onlineReward.reward.item).Category == OKConstants.ItemCategory.Pot){
					MyProfile.PotItems++;
				}
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
			}
		}

		void HandleInviteFriendsResult (Notification notification)
		{
			var inviteFriendResult = (InviteFriendsResult)notification.Data;
			// Coin is replaced with the received total rather than incremented, while analytics
			// records InviteReward as the amount gained.
			MyProfile.Coin = inviteFriendResult.Coin;
			Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin ,inviteFriendResult.InviteReward ,"invite_reward","facebook_invite");
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}

		void LeftRoom (Notification obj)
		{
			RoomId = -1;
		}

		void GoLastSeat (Notification not)
		{
			Table table = (Table)not.Data;
			// GoLastSeat and QuickPlayResult both carry a Table, so the room comes from its
			// RoomId. JoinedRoom carries a Room and uses its Id instead.
			RoomId = table.RoomId;
		}

		void QuickPlayed (Notification not)
		{
			Table table = (Table)not.Data;
			RoomId = table.RoomId;
		}

		void JoinedRoom (Notification not)
		{
			Room room = (Room)not.Data;
			RoomId = room.Id;
		}

		void SendGiftResult (Notification n)
		{
			var sendItem = (Item)n.Data;
			// The gift's price is deducted locally. An item priced in neither coin nor gem changes
			// nothing and posts no ProfileChanged.
			if(sendItem.CostType == Currency.Coin){
				MyProfile.Coin -= sendItem.Cost;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin, sendItem.Cost ,"buy_gift"
					,"" + sendItem.Id);
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
			}
			else if(sendItem.CostType == Currency.Gem){
				MyProfile.Gem -= sendItem.Cost;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Gem ,sendItem.Cost ,"buy_gift"
					,"" + sendItem.Id);
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
			}
		}

		void ReceivedGift (Notification n)
		{
			var data = (ReceivedGiftData)n.Data;
			string toId = data.ToId;
			Item item = data.Item;
			// A gift is equipped only when it is addressed to this player and is wearable. Any
			// other gift leaves the profile alone and posts nothing.
			if (toId == MyProfile.Id && item.Wearable) { 
				MyProfile.SelectedItem = item;
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
			}
		}

		void ConvertGemDataReceived (Notification n)
		{
			ConvertGemData data = (ConvertGemData)n.Data;
			// Both deltas are taken before the new totals are written. With 50 gems before and 40
			// after, gemDelta is 10 spent; with 1000 coins before and 1500 after, coinDelta is 500
			// gained.
			int gemDelta = MyProfile.Gem - data.Gem;
			int coinDelta = data.Coin - MyProfile.Coin;
			Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Gem , gemDelta ,"conversion" ,"convert_gem");
			Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin , coinDelta ,"conversion" ,"convert_coin");
			MyProfile.Coin = data.Coin;
			MyProfile.Gem = data.Gem;
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}

		void ItemSelected (Notification not)
		{
			Item item = (Item)not.Data;
			// Cue and Card categories go to their own slots before wearability is checked, so a
			// wearable cue still lands in Cue. Other non-wearable items change nothing, but
			// ProfileChanged is still posted.
			if(item.Category == OKConstants.ItemCategory.Cue){
				MyProfile.Cue = item;
			}
			else if(item.Category == OKConstants.ItemCategory.Card){
				MyProfile.Card = item;
			}
			else if(item.Wearable){
				MyProfile.SelectedItem = item;
			}
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}
			
		/// <summary>
		/// Broke the pot.
		/// </summary>
		/// <param name="not">Not.</param> 
		void PotBroken (Notification not)
		{
			BreakPotData potData = (BreakPotData)not.Data;
			int total_gem = 0;
			int total_coin = 0;
			// Reward types other than coin and gem are ignored. For example, rewards of 100 coin,
			// 5 gem and 200 coin give total_coin 300 and total_gem 5.
			foreach(PotRewardData reward in potData.Rewards){
				if(reward.Type == PotRewardType.Coin){
					total_coin += reward.Amount;
				}
				else if(reward.Type == PotRewardType.Gem){
					total_gem += reward.Amount;
				}
			}
			// Analytics is skipped for a zero total, but both totals are still added to the
			// balances below.
			if(total_coin > 0)
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin ,total_coin,
					"pot_break" ,potData.PotType.ToString());
			if(total_gem > 0)
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Gem ,total_gem,
					"pot_break" ,potData.PotType.ToString());
			MyProfile.Coin += total_coin;
			MyProfile.Gem += total_gem;
			// One pot is consumed per break, whatever the rewards were.
			MyProfile.PotItems--;
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this , NotificationType.ProfileChanged , MyProfile);
		}


		/// <summary>
		/// Claimed.
		/// </summary>
		/// <param name="not">Not.</param>
		void Claimed (Notification not)
		{
			ClaimData claimData = (ClaimData)not.Data;
			// A zero in the claim payload keeps the current balance. A nonzero value replaces the
			// balance as a total rather than being added.
			if(claimData.Coin != 0){
				this.MyProfile.Coin = claimData.Coin;
			}
			if(claimData.Gem != 0){
				this.MyProfile.Gem = claimData.Gem;
			}
			// These rewards are only reported to analytics. The balances come from the totals
			// applied above.
			for(int index  =0 ; index<claimData.Rewards.Count ; index++){
				ClaimReward reward = claimData.Rewards[index];
				if(reward.Currency == Currency.Coin){
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin ,reward.Reward ,"daily_bonus" ,"coin");
				}
				else if(reward.Currency == Currency.Gem){
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Gem ,reward.Reward , "daily_bonus" ,"gem");
				}
			}

			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}

		/// <summary>
		/// Banners the claimed.
		/// </summary>
		/// <param name="not">Not.</param>
		void BannerClaimed (Notification not)
		{
			// Whole seconds since 1970 from local DateTime.Now, shifted by
			// SettingsManager.timestampDelta; Floor drops the fraction. For example, 1,000,000.7
			// seconds with a delta of 20 gives 999,980.
			this.MyProfile.LastBannerSeenAt = (long) Math.Floor(( DateTime.Now - new DateTime(1970,1,1)).TotalSeconds) -
				Assets.Scripts.BaseObjects.Singleton<SettingsManager>.Instance.timestampDelta;
			BannerClaimData claimData = (BannerClaimData)not.Data;
			ClaimReward reward = claimData.Reward;
			if(reward.Currency == Currency.Coin){
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin ,reward.Reward ,"banner_reward" ,"coin");
			}
			else {
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Gem, reward.Reward ,"banner_reward" ,"gem");
			}
		
			if(claimData.Coin != 0){
				this.MyProfile.Coin = claimData.Coin;
			}
			if(claimData.Gem != 0){
				this.MyProfile.Gem = claimData.Gem;
			}

			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}

		/// <summary>
		/// Updates the profile.
		/// </summary>
		/// <param name="notification">Notification.</param>
		void UpdateProfile(Notification notification)
		{
			// Replaces the whole object, so anything still holding the previous Profile reference
			// will not see later edits made through MyProfile.
			this.MyProfile = (Profile)notification.Data;
			// A leaderboard reward is only reported to analytics, with its rank as the item id.
			// The balances are taken from the received profile as they stand.
			if(MyProfile.LeaderboardReward != null){
				if(MyProfile.LeaderboardReward.RewardType == PotRewardType.Coin) {
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin ,
						MyProfile.LeaderboardReward.Reward , "leaderboard" , "" + MyProfile.LeaderboardReward.Rank);
				}
				else if(MyProfile.LeaderboardReward.RewardType == PotRewardType.Gem){
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Gem ,
						MyProfile.LeaderboardReward.Reward , "leaderboard" , "" + MyProfile.LeaderboardReward.Rank);
				}
			}
			// LevelUpManager is woken on every profile response, before listeners hear
			// ProfileChanged.
			Assets.Scripts.BaseObjects.Singleton<LevelUpManager>.Instance.WakeUp();
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}

		/// <summary>
		/// Gets the profile.
		/// </summary>
		/// <param name="notification">Notification.</param>
		public void GetProfile(Notification notification)
		{
			LoginInfo login = (LoginInfo) notification.Data;
			this.sessionKey = login.SessionKey;
			// MyProfile is not set here. UpdateProfile fills it when ProfileReceived is posted.
			Assets.Scripts.BaseObjects.Singleton<WSAPI>.Instance.Profile();
		}

		public void ProfileExtraReceived(Notification notification)
		{
			ProfileExtra pe = (ProfileExtra) notification.Data;
			this.ProfileExtra = pe;
		}

		/// <summary>
		/// Games the started.
		/// </summary>
		/// <param name="not">Not.</param>
		public void GameStarted(Notification not)
		{
			Table table= (Table)not.Data;

			// Seats are checked in order 0 to 3, and only the first seat that belongs to this
			// player counts. Coin is copied from that seat's profile and the table bet is reported
			// as spent. If no seat is this player, nothing changes and nothing is posted.
			if (table.TableSeats.Seat0 != null && table.TableSeats.Seat0.IsMe ()) {
				this.MyProfile.Coin = table.TableSeats.Seat0.Profile.Coin;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin ,table.Bet ,"game_play" ,"join");
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification (this, NotificationType.ProfileChanged, MyProfile);
			} else if (table.TableSeats.Seat1 != null && table.TableSeats.Seat1.IsMe ()) {
				this.MyProfile.Coin = table.TableSeats.Seat1.Profile.Coin;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin ,table.Bet ,"game_play" ,"join");
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification (this, NotificationType.ProfileChanged, MyProfile);
			} else if (table.TableSeats.Seat2 != null && table.TableSeats.Seat2.IsMe ()) {
				this.MyProfile.Coin = table.TableSeats.Seat2.Profile.Coin;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin ,table.Bet ,"game_play" ,"join");
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification (this, NotificationType.ProfileChanged, MyProfile);
			} else if (table.TableSeats.Seat3 != null && table.TableSeats.Seat3.IsMe ()) {
				this.MyProfile.Coin = table.TableSeats.Seat3.Profile.Coin;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin ,table.Bet ,"game_play" ,"join");
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification (this, NotificationType.ProfileChanged, MyProfile);
			}
		}

		/// <summary>
		/// Games the ended.
		/// </summary>
		/// <param name="not">Not.</param>
		public void GameEnded(Notification not)
		{
			GameOverData gameOver = (GameOverData)not.Data;

			if(gameOver.Player.IsMe())
			{
				// Computed before MyProfile.Coin is overwritten below. Player.Coin and
				// Player.Profile.Coin are separate fields: with 800 on the player and 500 in
				// MyProfile, gainedMoney is 300.
				int gainedMoney = gameOver.Player.Coin - MyProfile.Coin;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin , gainedMoney , "game_play" , "win");

				// A taken pot adds one to PotItems locally, while PotCount below is copied from
				// the received profile.
				if(gameOver.PotTaken){
					this.MyProfile.PotItems++;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackDesignEvent("GameEnd:PotBroken");
				}
				else{
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackDesignEvent("GameEnd:PotStands");
				}
				
				// Only these stats are copied. Other fields, such as PotItems and the selected
				// items, keep their local values.
				this.MyProfile.Coin = gameOver.Player.Profile.Coin;
				this.MyProfile.Gem = gameOver.Player.Profile.Gem;
				this.MyProfile.XP = gameOver.Player.Profile.XP;
				this.MyProfile.Level = gameOver.Player.Profile.Level;
				this.MyProfile.TotalLost = gameOver.Player.Profile.TotalLost;
				this.MyProfile.TotalWon = gameOver.Player.Profile.TotalWon;
				this.MyProfile.DoubleWonCount = gameOver.Player.Profile.DoubleWonCount;
				this.MyProfile.PotCount = gameOver.Player.Profile.PotCount;
				
				Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
				// Set after ProfileChanged is posted, so listeners of that notification still see
				// the previous value.
				HasWonLastGame = true;
			}
			else
			{
				HasWonLastGame = false; 
			}
		}

		/// <summary>
		/// Purchased.
		/// </summary>
		/// <param name="not">Not.</param>
		public void Purchased(Notification not)
		{
			PurchaseData purchaseData = (PurchaseData)not.Data;
			if(purchaseData.Type == SectionType.Currency){
				// For a currency purchase, gems are spent and coins gained. For example, gems
				// going from 30 to 20 and coins from 1000 to 3000 give del_gem 10 and del_coin
				// 2000, and both numbers are also used in the analytics item id.
				int del_gem = MyProfile.Gem - purchaseData.Gem;
				int del_coin = purchaseData.Coin - MyProfile.Coin;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Gem ,del_gem ,
					"conversion" ,"convert_" + del_gem);
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin ,del_coin ,
					"conversion" ,"convert_" + del_coin);
				this.MyProfile.Coin = purchaseData.Coin;
				this.MyProfile.Gem = purchaseData.Gem;
			}

			else if(purchaseData.Type == SectionType.Gem){
				int total_gem = MyProfile.Gem - purchaseData.Gem;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Gem ,total_gem ,"purchase" ,"purchase_" + total_gem);
				this.MyProfile.Gem = purchaseData.Gem;
			}
			else if(purchaseData.Type == SectionType.Pot){
				int total_gem = MyProfile.Gem - purchaseData.Gem;
				Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Gem ,total_gem ,"buy_pot" ,
					purchaseData.PotType.ToString());
				// Buying a pot adds one to PotItems and replaces gems with the received total.
				this.MyProfile.PotItems++;
				this.MyProfile.Gem = purchaseData.Gem;
			}
			else if(purchaseData.Type == SectionType.Vip){
				if(purchaseData.Coin != 0){
					// The sign of the change picks the event: a rise is reported as a coin source,
					// a drop as a sink of its absolute value. A zero Coin in the payload skips
					// this block entirely.
					int total_coin = purchaseData.Coin - MyProfile.Coin;
					if(total_coin > 0)
						Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin, total_coin ,
							"buy_vip" ,"purchase_vip");
					else
						Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin, Math.Abs(total_coin) ,
							"buy_vip" ,"purchase_vip");
					this.MyProfile.Coin = purchaseData.Coin;
				}
				if(purchaseData.Gem != 0){
					int total_gem = MyProfile.Gem - purchaseData.Gem;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Gem ,total_gem ,
						"buy_vip" ,"vip");
					this.MyProfile.Gem = purchaseData.Gem;
				}
				// ProfileExtra must already be set by ProfileExtraReceived. The VIP end time is
				// taken straight from the payload, and isVip is set whatever the currency branches
				// did.
				ProfileExtra.VIPEndsAt = purchaseData.VIPEndsAt;
				this.MyProfile.isVip = true;
			}
			else if(purchaseData.Type == SectionType.Item){
				// An item purchase writes a balance only when that currency's delta is positive,
				// and analytics records the payload's delta rather than a computed one.
				if(purchaseData.DeltaGem > 0){
					this.MyProfile.Gem = purchaseData.Gem;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Gem, purchaseData.DeltaGem ,
						"buy_item" ,"buy_item_gem");
				}
				if(purchaseData.DeltaCoin > 0){
					this.MyProfile.Coin = purchaseData.Coin;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSink(TrackResourceType.Coin, purchaseData.DeltaCoin ,
						"buy_item" ,"buy_item_coin");
				}
			}
			else if(purchaseData.Type == SectionType.Campaign){

				// Balances only move up here. A new total no higher than the current one is
				// neither applied nor reported.
				int total_gem = purchaseData.Gem - MyProfile.Gem;
				if(total_gem > 0){
					this.MyProfile.Gem = purchaseData.Gem;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Gem, total_gem ,
						"buy_campaign" ,"purchase_campaign");
				}
				int total_coin = purchaseData.Coin - MyProfile.Coin;
				if(total_coin > 0){
					this.MyProfile.Coin = purchaseData.Coin;
					Assets.Scripts.BaseObjects.Singleton<GameAnalyticsManager>.Instance.TrackResourceEventSource(TrackResourceType.Coin, total_coin ,
						"buy_campaign" ,"purchase_campaign");
				}

				Campaign campaign = purchaseData.Campaign;

				if(campaign.Contents != null && campaign.Contents.Count > 0){
					for(int index = 0 ; index< campaign.Contents.Count ; index++){
						CampaignProduct tmp = campaign.Contents[index];
						// Only VIP contents change state, and Amount is added to a
						// seconds-since-1970 value. If VIP is already active, the current end is
						// extended; otherwise the end becomes now plus Amount, from local
						// DateTime.Now. For example, now at 1,000,000 with Amount 86,400 gives
						// 1,086,400.
						if(tmp.CampaignRewardType == PotRewardType.VIP ){
							if(MyProfile.isVip){
								this.ProfileExtra.VIPEndsAt = ProfileExtra.VIPEndsAt + (long)tmp.Amount;
							}
							else{
								TimeSpan t = DateTime.Now - new DateTime(1970, 1, 1);
								ProfileExtra.VIPEndsAt = (long)t.TotalSeconds + (long)tmp.Amount; 
							}
						}
					}
				}
			}

			// Posted for every purchase, including a type that matches none of the branches.
			Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ProfileChanged, MyProfile);
		}
	}
}

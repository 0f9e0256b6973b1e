/*
 * Keeps one profile's inventory, as shown in a profile panel, in step with game notifications.
 * SetData binds the panel to a profile, notes whether it is the local user's, subscribes the
 * handlers, marks equipped items and orders the list. Each handler changes item counts, adding new
 * entries or removing ones that reach zero, and then ReOrderInventory sorts the list into groups
 * and passes the profile to ProfilePanelViewModelUpdated. AmIOnTop must be assigned before gift
 * notifications arrive, because the gift handlers call it.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ProfilePanelViewModel : TELSAREXBaseScriptableObject {
    private Profile profile;
    /// <summary>
    /// Invoked without a null check at the end of every reorder, so it must be set.
    /// </summary>
    public UnityAction<Profile> ProfilePanelViewModelUpdated;
    public System.Func<bool> AmIOnTop;

    private string UserId;

    private bool isMe;

    void Start () { }

    /// <summary>
    /// The profile and delegate must be non-null: the id is read at once, and ReOrderInventory at
    /// the end invokes the delegate.
    /// </summary>
    public void SetData (Profile profile, UnityAction<Profile> delegateMethod) {
        UserId = profile.Id;
        isMe = UserId == Singleton<ProfileViewModel>.Instance.MyProfile.Id;
        ProfilePanelViewModelUpdated = delegateMethod;
        subscribeToNotifications ();
        this.profile = profile;
        SetSelectedItems ();
        ReOrderInventory ();
    }

    private void subscribeToNotifications () {
        subscribeToNotificationWithSelector (OKConstants.NotificationType.ItemSelected, ItemSelected);
        subscribeToNotificationWithSelector (OKConstants.NotificationType.UpgradeItemData, ItemUpgraded);
        subscribeToNotificationWithSelector (OKConstants.NotificationType.BreakPotData, PotBroken);
        subscribeToNotificationWithSelector (OKConstants.NotificationType.ReceivedGift, ReceivedGift);
        subscribeToNotificationWithSelector (OKConstants.NotificationType.SendGiftResult, SendGiftResult);
        subscribeToNotificationWithSelector (OKConstants.NotificationType.StorePurchase, StorePurchase);
    }

    /// <summary>
    /// A pot the player buys joins their own panel: one more of a pot they hold, or a new entry
    /// for a pot they hold none of.
    /// </summary>
    private void StorePurchase (Notification notification) {
        PurchaseData data = (PurchaseData)notification.Data;
        if (isMe && data.Type == OKConstants.SectionType.Pot)
        {
            var potId = GetPotIdForType(data.PotType);
            Item pot = FindItem(potId);
            if (pot != null)
            {
                pot.ItemCount += 1;
            }
            else if (potId != 0)
            {
                profile.Inventory.Add(new Item { Id = potId, Category = OKConstants.ItemCategory.Pot, ItemCount = 1, IsNew = true });
            }
            ReOrderInventory();
        }
    }

    /// <summary>
    /// Card and Cue items replace those slots and any other category becomes SelectedItem; the
    /// equipped flags are recomputed before the reorder.
    /// </summary>
    private void ItemSelected(Notification notification) {
        Item item = (Item)notification.Data;
        if (item.Category == OKConstants.ItemCategory.Card) {
            profile.Card = item;
        } else if (item.Category == OKConstants.ItemCategory.Cue) {
            profile.Cue = item;
        }
        else {
            profile.SelectedItem = item;
        }

        SetSelectedItems();
        ReOrderInventory();
    }

    private void ItemUpgraded(Notification notification) {
        UpgradeItemData upgradeData = (UpgradeItemData)notification.Data;

        Item lowLevelItem = FindItem(upgradeData.LowLevel.Id);
        Item highLevelItem = FindItem(upgradeData.HighLevel.Id);

        // The low-level count is taken from the message as it stands; zero removes the entry. The
        // high-level item gains one, or is added as new with a count of one.
        if (upgradeData.LowLevel.ItemCount == 0) {
            profile.Inventory.Remove(lowLevelItem);
        }
        else {
            lowLevelItem.ItemCount = upgradeData.LowLevel.ItemCount;
        }

        if (highLevelItem != null)
        {
            highLevelItem.ItemCount += 1;
        }
        else
        {
            highLevelItem = upgradeData.HighLevel;
            highLevelItem.ItemCount = 1;
            highLevelItem.IsNew = true;
            profile.Inventory.Add(highLevelItem);
        }
        ReOrderInventory();
    }

    private void PotBroken(Notification notification)
    {
        BreakPotData potBreakData = (BreakPotData)notification.Data;
        PotRewardData[] rewards = potBreakData.Rewards;

        // Maps the pot type to item ids 5, 6 and 7 as GetPotIdForType does, except that here any
        // type other than L1 or L2 gives 7.
        int potId = potBreakData.PotType == OKConstants.PotType.L1 ? 5 : (potBreakData.PotType == OKConstants.PotType.L2 ? 6 : 7);

        foreach (var reward in rewards)
        {
            // Only item rewards change the inventory. A reward item already held adds its count to
            // the held entry; otherwise the reward object itself is added and flagged as new.
            if (reward.Type == OKConstants.PotRewardType.Item)
            {
                Item itemReward = FindItem(reward.Item.Id);
                if (itemReward != null)
                {
                    itemReward.ItemCount += reward.Item.ItemCount;
                }
                else
                {
                    reward.Item.IsNew = true;
                    profile.Inventory.Add(reward.Item);
                }
            }
        }

        // One opened pot is used up and its entry is removed when the count reaches zero; if no
        // entry is found, nothing is decremented.
        Item openedPot = FindItem(potId);

        if (openedPot != null)
        {
            openedPot.ItemCount -= 1;
            if (openedPot.ItemCount == 0)
            {
                profile.Inventory.Remove(openedPot);
            }
        }

        ReOrderInventory();
    }

    private void ReceivedGift (Notification notification) {
        // Because of short-circuiting, AmIOnTop is called only on the local user's panel.
        if (isMe && AmIOnTop()) {
            ReceivedGiftData gift = (ReceivedGiftData)notification.Data;
            Item item = FindItem(gift.Item.Id);
            if (item != null) {
                item.ItemCount += 1;
            }
            else {
                gift.Item.ItemCount = 1;
                gift.Item.IsNew = true;
                profile.Inventory.Add(gift.Item);
            }

            ReOrderInventory();
        }
    }

    /// <summary>
    /// A gift sent joins the receiver's shown inventory. Gifts are sent from the receiver's panel,
    /// the one on top.
    /// </summary>
    private void SendGiftResult(Notification notification) {
        // Unlike ReceivedGift this does not check isMe, and a newly added item is not flagged
        // IsNew.
        if (AmIOnTop()) {
            Item item = (Item)notification.Data;
            Item localItem = FindItem(item.Id);
            if (localItem != null) {
                localItem.ItemCount += 1;
            }
            else {
                item.ItemCount = 1;
                profile.Inventory.Add(item);
            }

            ReOrderInventory();
        }
    }

    /// <summary>
    /// An item counts as equipped when its id matches SelectedItem (if there is one), Cue or Card;
    /// Cue and Card must be non-null here.
    /// </summary>
    private void SetSelectedItems () {
        for (var i = 0; i < profile.Inventory.Count; i++) {
            Item item = profile.Inventory[i];
            if ((profile.SelectedItem != null && profile.SelectedItem.Id == item.Id) ||
                item.Id == profile.Cue.Id || item.Id == profile.Card.Id) {
                item.IsEquipped = true;
            }
            else {
                item.IsEquipped = false;
            }
        }
    }

    private Item FindItem (int id) {
        // Returns null when no entry has the id; SingleOrDefault throws InvalidOperationException
        // if two entries share it.
        return profile.Inventory.SingleOrDefault(i => i.Id == id);
    }

    /// <summary>
    /// Get the Pot item Id for the specified pot type.
    /// </summary>
    private int GetPotIdForType(OKConstants.PotType type)
    {
        // A type that matches no case returns 0.
        var id = 0;
        switch(type)
        {
            case OKConstants.PotType.L1:
                id = 5;
                break;
            case OKConstants.PotType.L2:
                id = 6;
                break;
            case OKConstants.PotType.L3:
                id = 7;
                break;
        }
        return id;
    }

    void ReOrderInventory () {
        // Groups are built in order: pots by cost descending, new non-pot items by cost, equipped
        // older non-pots by category, then unequipped cues, cards and everything else, each by
        // cost. Every item falls into exactly one group, so none is lost.
        var _pots = profile.Inventory.Where(item => item.Category == OKConstants.ItemCategory.Pot).OrderByDescending(i => i.Cost).ToList();
        var _newItems = profile.Inventory.Where(item => item.IsNew && item.Category != OKConstants.ItemCategory.Pot).OrderByDescending(i => i.Cost).ToList();
        var _equipped = profile.Inventory.Where(item => item.IsEquipped && !item.IsNew && item.Category != OKConstants.ItemCategory.Pot).OrderBy(i => i.Category).ToList();
        var _unequippedCues = profile.Inventory.Where(item => !item.IsEquipped && !item.IsNew && item.Category == OKConstants.ItemCategory.Cue).OrderByDescending(i => i.Cost).ToList();
        var _unequippedCards = profile.Inventory.Where(item => !item.IsEquipped && !item.IsNew && item.Category == OKConstants.ItemCategory.Card).OrderByDescending(i => i.Cost).ToList();
        var _unequipped = profile.Inventory.Where(item => !item.IsEquipped && !item.IsNew && item.Category != OKConstants.ItemCategory.Pot && item.Category != OKConstants.ItemCategory.Card && item.Category != OKConstants.ItemCategory.Cue).OrderByDescending(i => i.Cost).ToList();
        // Each group is turned into a list with ToList before the clear; deferred queries would
        // otherwise read the emptied list.
        profile.Inventory.Clear();
        profile.Inventory.AddRange(_pots);
        profile.Inventory.AddRange(_newItems);
        profile.Inventory.AddRange(_equipped);
        profile.Inventory.AddRange(_unequippedCues);
        profile.Inventory.AddRange(_unequippedCards);
        profile.Inventory.AddRange(_unequipped);

        ProfilePanelViewModelUpdated(profile);
    }
}

/*
 * Loads the player's invitable Facebook friends, keeps the full list and a filtered, name-sorted
 * view of it, and tracks which friends are selected for an invite. Loading starts Facebook
 * initialisation, asks the server for ids that were already invited, and then fetches the
 * invitable list without them over HTTP. Selection is stored as indexes into the full list, while
 * the table works with indexes into PresentedData, so the two are translated during a search.
 * Results reach the popup only through the UnityAction fields it sets after creating this object.
 */
using System;
using EvleTra;
using System.Collections.Generic;
using Assets.Scripts.APIs;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Assets.Scripts.BaseObjects;
using Facebook.Unity;

public class FriendsInviteViewModel : TELSAREXBaseScriptableObject
{
    public UnityAction<bool> ViewModelUpdated;
    public UnityAction<int,int> SelectedIndexesCountChanged;
    public UnityAction ViewModelSearchDidComplete;
    public UnityAction ViewModelUpdatedAfterInvite;
    public UnityAction<string> ViewModelDataError;

    // whether data is loaded and no search is being done currently.
    public bool isLoaded = false; 

    private FacebookInvitableFriendsData FbInvitableList;
    public FacebookInvitableFriend[] PresentedData;
    private bool isSearchActive;

    /// <summary>
    /// Indexes into FbInvitableList.data, not PresentedData, kept in the order the friends were
    /// selected.
    /// </summary>
    private List<int> selectedIndexes;

    private void Awake ()
    {
        isLoaded = false;
        selectedIndexes = new List<int> ();

        subscribeToNotificationWithSelector (OKConstants.NotificationType.InvitedFriendsReceived, HandleInvitedFriends);

        // Either path ends in FBInitilized, which asks the server for already-invited ids; the
        // reply arrives as an InvitedFriendsReceived notification.
        if (!FB.IsInitialized) {FB.Init(FBInitilized);} 
        else {FBInitilized();}
    }

    void Update()
    {
    }

    public void OnDestroy()
    {
        base.OnDestroy ();
    }

    #region Callback Methods

    public void HandleInvitedFriends (Notification notification)
    {
        JArray invitedIdList = (JArray)notification.Data;

        // Builds a bracketed, quoted, comma-separated id list; ids 11 and 22 give ['11','22'], and
        // an empty list gives [].
        string invitedIdListStr = "[";

        for (int i = 0; i < invitedIdList.Count(); i++)
        {
            var id = invitedIdList[i].ToString();

            invitedIdListStr += "'" + id + "'";

            if (i < invitedIdList.Count()-1)
                invitedIdListStr += ",";
        }

        invitedIdListStr += "]";

        HTTPAPI.Instance.GetInvitableFriends(AccessToken.CurrentAccessToken.TokenString, invitedIdListStr, (JObject result) =>
            {
                var arr = result.Value<JArray>("data");
                FbInvitableList = new FacebookInvitableFriendsData(arr);

                // list is loaded.
                isLoaded = true;
                // Until a search happens, PresentedData is the same array as the full list, so the
                // sort below also reorders the full list, and stored indexes refer to that sorted
                // order.
                PresentedData = FbInvitableList.data;

                SelectedIndexesCountChanged(0, PresentedData.Count());

                SortPresentedData ();

                ViewModelUpdated (false);
            }, 
            (string err) =>
            {
                ViewModelDataError(err);
            }
        );
    }

    #endregion
        
    private void FBInitilized()
    {
        WSAPI.Instance.GetInvitedFriends();
    }

    private void SortPresentedData()
    {
        Array.Sort (PresentedData, (f1, f2) => string.Compare (f1.Name, f2.Name));
    }

    public void SearchForFriend (string friendName)
    {
        if (!isLoaded)
            return;

        isSearchActive = !string.IsNullOrEmpty (friendName);

        // FindAll returns a new array, so sorting search results leaves the full list's order
        // alone. Matching is a substring test on names lowercased through ToLowerTR, and empty
        // text matches everyone.
        PresentedData = Array.FindAll(
            FbInvitableList.data, 
            Friend => (Friend.Name.ToLowerTR().Contains (friendName.ToLowerTR()))
        );

        SortPresentedData ();

        ViewModelUpdated (isSearchActive);
    }

    public void SelectFriendAtIndex (bool isSelected, int index)
    {
        FacebookInvitableFriend friend = PresentedData [index];
        // The friend object is shared by both arrays, so this flag shows in the full list too.
        friend.isSelected = isSelected;

        if (!isSearchActive) 
        {
            if (isSelected)
            {
                selectedIndexes.Add(index);
            }
            else
            {
                selectedIndexes.Remove(index);
            }
        }
        else 
        {
            // During a search, the presented index is mapped back to the friend's position in the
            // full list by FBId; Single throws if that id is absent or appears more than once.
            var actIndex = FbInvitableList.data.ToList ().IndexOf(FbInvitableList.data.Single(x=>x.FBId == friend.FBId));

            if (isSelected)
            {
                selectedIndexes.Add(actIndex);
            }
            else
            {
                selectedIndexes.Remove(actIndex);
            }
        }

        SelectedIndexesCountChanged(selectedIndexes.Count, FbInvitableList.data.Count());
    }

    // select or deselect all items.
    public void SelectAll (bool isSelectAll)
    {
        if (!isLoaded)
            return;

        if (isSelectAll)
        {
            // Select-all is capped at 50 friends, starting from the lowest unselected indexes of the
            // full list, whatever a search presents.
            var selectCount = FbInvitableList.data.Count() >= 50 ? 50 : FbInvitableList.data.Count();

            // Walks the full list from index 0, skipping indexes that are already selected, until
            // the count reaches the cap; with 60 friends and 10 already selected, 40 more are
            // added.
            var i = 0;
            while (selectedIndexes.Count < selectCount)
            {
                if (!selectedIndexes.Contains(i))
                {
                    FbInvitableList.data[i].isSelected = true;
                    selectedIndexes.Add(i);
                }

                i++;
            }

            SelectedIndexesCountChanged(selectedIndexes.Count, FbInvitableList.data.Count());
        }
        else
        {
            selectedIndexes.Clear();
            // Clears the isSelected flags on every friend in the full list, not only on the
            // presented ones.
            DeselectAllItems ();

            SelectedIndexesCountChanged(0, FbInvitableList.data.Count());
        }

        ViewModelUpdated (false);
    }

    private void DeselectAllItems ()
    {
        if (!isLoaded)
            return;

        foreach (FacebookInvitableFriend friend in FbInvitableList.data) {
            friend.isSelected = false;
        }
    }

    public int GetSelectedIndexesCount ()
    {
        return selectedIndexes.Count();
    }

    public JArray GetSelectedFriendsAsJArray ()
    {
        JArray selectedArray = new JArray ();

        foreach (int index in selectedIndexes) {
            // Each stored index is looked up in the full list, so the result does not depend on
            // the current filter.
            FacebookInvitableFriend friend = FbInvitableList.data [index];
            selectedArray.Add (friend.FBId);
        }

        return selectedArray;
    }

    public List<string> GetSelectedFriendsAsList ()
    {
        List<string> selectedArray = new List<string>();

        foreach (int index in selectedIndexes) {
            FacebookInvitableFriend friend = FbInvitableList.data [index];
            selectedArray.Add (friend.FBId);
        }

        return selectedArray;
    }

    public void InviteSuccessful ()
    {
        // remove the invited players.
        FbInvitableList.data = FbInvitableList.data.Where ((source, index) => !selectedIndexes.Contains (index)).ToArray ();

        selectedIndexes.Clear ();

        // Returns to the full, sorted list; the popup then clears its search field.
        PresentedData = FbInvitableList.data;

        SortPresentedData ();

        isSearchActive = false;

        SelectedIndexesCountChanged(0, FbInvitableList.data.Count());

        ViewModelUpdatedAfterInvite ();
    }
}

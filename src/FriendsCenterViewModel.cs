/*
 * Builds the friends screen's data. On load it gathers the player's Facebook friend ids when
 * logged in with Facebook (otherwise an empty list), asks WSAPI for friends data, and once that
 * arrives requests pending friend requests. Notifications then drive every change: the requests
 * batch is merged in front of the friends, and single requests, accepts, rejects and friend logins
 * patch the arrays. Each change re-sorts either the full list or, during a search, the filtered
 * list, and raises ViewModelUpdated or ViewModelSearchDidComplete; FriendsList must be set before
 * the request handlers run.
 */
using EvleTra;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

public class FriendsCenterViewModel : TELSAREXBaseScriptableObject {

    /// <summary>
    /// Set to true by the first SortFriendList, which follows the arrival of both friends data and
    /// the requests batch; SearchForFriend does nothing until then.
    /// </summary>
    public bool isLoaded;
    public FriendsData FriendsList;
    public FriendRequests RequestsList;
    /// <summary>
    /// Result of the last search; it holds the same Profile objects as FriendsList, so field
    /// updates made through FriendsList show here too.
    /// </summary>
    public Profile[] FilteredFriendList;
    /// <summary>
    /// Chooses which list the notification handlers re-sort and which event they raise.
    /// </summary>
    private bool isInSearchMode;

    public UnityAction ViewModelUpdated;
    public UnityAction ViewModelSearchDidComplete;
    public UnityAction <string> ViewModelDataError;

    /// <summary>
    /// Facebook friend ids as strings, used to set IsFacebookFriend during sorting; it is only ever
    /// appended to.
    /// </summary>
    List<string>              FBFriendList    = new List<string>();
    JArray fbFriendsIdList;

	void Awake () 
	{
        isLoaded = false;
        subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestsReceived, handleFriendRequests);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendsDataReceived, setFriendsData);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestAccepted, handleAccept);
        subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestRejected, handleReject);

        // Facebook players first have their friend ids fetched from the Graph API, which then
        // calls GetFriendsData; other players ask for friends data with an empty id array right
        // away.
        if (UserManager.Instance.Credentials.LoginType == OKConstants.LoginType.Facebook)
        {
            if (!Facebook.Unity.FB.IsInitialized)
            {
                // FBInitilized runs as the Init callback, so the query waits until the SDK is
                // ready.
                Facebook.Unity.FB.Init(FBInitilized, null, null);
            }
            else
            {
                FBInitilized();
            }
        }
        else
        {
            WSAPI.Instance.GetFriendsData(new JArray());
        }


    }

    void Start () 
	{
	}

    void Update()
    {

    }

    new public void OnDestroy()
    {
        base.OnDestroy();
    }
   
    private void FBInitilized()
    {
        string queryString = "me/friends?fields=id&limit=500"; //limit has to be specified else default limit is to retrieve 1 page of 25 friends
        Facebook.Unity.FB.API(queryString, Facebook.Unity.HttpMethod.GET, handleFriends);
    }

    private void handleFriends(Facebook.Unity.IResult result)
    {
        if (result.Error == null)
        {
            // Reads only the data array of this one response; no further pages are requested.
            var fbFriendsList = JObject.Parse(result.RawResult.ToString());
            JArray dataJsonArray = fbFriendsList.Value<JArray>("data");
            fbFriendsIdList = new JArray();
            for (int i = 0; i < dataJsonArray.Count; i++)
            {
                var friend = JObject.Parse(dataJsonArray[i].ToString());
                // Each id is kept twice: as a JToken for the server request and as a string for
                // IsFacebookFriend checks.
                fbFriendsIdList.Add(friend["id"]);

                FBFriendList.Add(friend["id"].Value<string>());
            }
            WSAPI.Instance.GetFriendsData(fbFriendsIdList);
        }
        else
        {
            // On a Graph API error the server is never asked for friends data, so isLoaded stays
            // false.
            this.ViewModelDataError.Invoke(result.Error);
        }
    }

    private void handleAccept(Notification notification)
    {
        // Drops the accepted profile from the pending requests by Id, then refreshes the matching
        // entry in FriendsList, where the request was merged, and clears its request flag so it
        // sorts as a regular friend.
        Profile newFriend   = (Profile) notification.Data;
        List<Profile> temp  = new List<Profile>(this.RequestsList.Data);
        Profile oldFriend   = temp.FirstOrDefault(x => x.Id == newFriend.Id);
        if (oldFriend != null)
        {
            temp.Remove(oldFriend);
        }
        this.RequestsList.Data = temp.ToArray();

        oldFriend = this.FriendsList.Friends.FirstOrDefault(x => x.Id == newFriend.Id);
        if(oldFriend != null)
        {
            oldFriend.isOnline          = newFriend.isOnline;
            oldFriend.Coin              = newFriend.Coin;
            oldFriend.Level             = newFriend.Level;
            oldFriend.GameState         = newFriend.GameState;
            oldFriend.IsFriendRequest   = false;
        }

        // In search mode only the filtered list is re-sorted; FriendsList keeps its old order
        // until a later non-search sort.
        if (this.isInSearchMode)
        {
            this.SortFilteredList();
        }
        else
        {
            this.SortFriendList();
        }
    }

    private void handleReject(Notification notification)
    {
        Profile friend = (Profile)notification.Data;
        List<Profile> temp = new List<Profile>(this.RequestsList.Data);
        Profile oldFriend = temp.FirstOrDefault(x => x.Id == friend.Id);
        if (oldFriend != null)
        {
            temp.Remove(oldFriend);
        }
        this.RequestsList.Data = temp.ToArray();

        // The rejected profile is removed from FriendsList too, since the requests batch was
        // merged into it.
        temp = new List<Profile>(this.FriendsList.Friends);
        oldFriend = temp.FirstOrDefault(x => x.Id == friend.Id);
        if (oldFriend != null)
        {
            temp.Remove(oldFriend);
        }
        this.FriendsList.Friends = temp.ToArray();

        if (this.isInSearchMode)
        {
            this.SortFilteredList();
        }
        else
        {
            this.SortFriendList();
        }
    }

    private void handleFriendRequests(Notification notification)
    {
        // A batch another caller asked for can arrive before this model's friends data; the
        // request setFriendsData makes brings the batch again.
        if (this.FriendsList == null)
        {
            return;
        }

        // Requests are placed before the existing friends and then sorted, so pending requests
        // come first.
        this.RequestsList   = (FriendRequests) notification.Data;
        List<Profile> temp  = new List<Profile>(this.RequestsList.Data);
        temp.AddRange(this.FriendsList.Friends);
        this.FriendsList.Friends = temp.ToArray();
        this.SortFriendList();
       
        // Single incoming requests are handled only after the batch exists, since
        // handleFriendRequest copies RequestsList.Data.
        subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestReceived, handleFriendRequest);
    }

    private void handleFriendRequest(Notification notification)
    {
        List<Profile> temp = new List<Profile>(this.RequestsList.Data);
        // No duplicate check: a second request with the same Id appends another entry to both
        // arrays.
        temp.Add((Profile) notification.Data);
        this.RequestsList.Data = temp.ToArray();
        temp = new List<Profile>(this.FriendsList.Friends);
        temp.Add((Profile)notification.Data);
        this.FriendsList.Friends = temp.ToArray();

        if (this.isInSearchMode)
        {
            this.SortFilteredList();
        }
        else
        {
            this.SortFriendList();
        }
    }

    private void setFriendsData(Notification notification)
    {
        FriendsList = (FriendsData) notification.Data;
        // Subscribing here keeps login updates away from handleFriendLoggedIn until FriendsList is
        // set; the requests fetch that follows leads to the first sort through
        // handleFriendRequests.
        subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendLoggedIn, handleFriendLoggedIn);
        WSAPI.Instance.GetFriendRequests();
    }

    private void handleFriendLoggedIn(Notification notification)
    {
        Profile friend          = (Profile) notification.Data;
        Profile oldFriend       = this.FriendsList.Friends.FirstOrDefault(x => x.Id == friend.Id);
        if(oldFriend != null)
        {
            // Only friends already in the list are updated; a login of an unknown Id changes
            // nothing but still triggers a re-sort and an event.
            oldFriend.isOnline  = true;
            oldFriend.Coin      = friend.Coin;
            oldFriend.Level     = friend.Level;
            oldFriend.GameState = friend.GameState;
        }

        if (this.isInSearchMode)
        {
            this.SortFilteredList();
        }
        else
        {
            this.SortFriendList();
        }
    }

    private void SortFriendList()
    {
        List<Profile> temp = new List<Profile>(this.FriendsList.Friends);
        
        // false sorts before true, so the keys put requests first, then friends at a table
        // (TableId above 0), then online ones; OrderBy is stable, so ties keep their previous
        // order. Example: an offline request comes before an online friend at a table.
        temp = temp.OrderBy(p => !p.IsFriendRequest)
            .ThenBy(p => !(p.GameState != null && p.GameState.TableId > 0))
            .ThenBy(p => !p.isOnline)
            .ToList();
        this.FriendsList.Friends = temp.ToArray();

        this.isLoaded = true;
        
        // IsFacebookFriend is recomputed on every sort from FBFriendList, which stays empty for
        // non-Facebook logins.
        Array.ForEach(FriendsList.Friends, delegate (Profile x)
        {
            x.IsFacebookFriend = x.FBId != null ? FBFriendList.Contains(x.FBId) : false;
        });
        this.ViewModelUpdated.Invoke();

    }

    public Profile GetFriendWithId(string friendId)
    {
        Profile friend = null;
        // Linear scan by Id; returns the first match, or null when none matches.
        for (int i = 0; i < this.FriendsList.Friends.Length; i++)
        {
            if (this.FriendsList.Friends[i].Id == friendId)
            {
                friend = this.FriendsList.Friends[i];
                break;
            }
        }
        return friend;
    }

    public void SearchForFriend(string friendName)
    {
        // Typed before the friends and their requests have arrived: there is nothing to search yet.
        if (!this.isLoaded)
        {
            return;
        }

        // An empty name leaves search mode and raises ViewModelUpdated, but the filter and
        // SortFilteredList below still run, so ViewModelSearchDidComplete is raised as well.
        if (friendName == string.Empty || friendName == null)
        {
            this.isInSearchMode = false;
            this.ViewModelUpdated.Invoke();
        }
        else
        {
            this.isInSearchMode = true;
        }

        // Matching is a substring test on Name after applying ToLowerTR to both the name and the
        // query.
        this.FilteredFriendList = Array.FindAll(this.FriendsList.Friends, (Friend) => 
                                                    Friend.Name.ToLowerTR().Contains(friendName.ToLowerTR()));

        this.SortFilteredList();
    }

    private void SortFilteredList()
    {
        List<Profile> temp = new List<Profile>(this.FilteredFriendList);

        // Same ordering keys as SortFriendList, applied to the search results only; isLoaded is
        // not touched here.
        temp = temp.OrderBy(p => !p.IsFriendRequest)
            .ThenBy(p => !(p.GameState != null && p.GameState.TableId > 0))
            .ThenBy(p => !p.isOnline)
            .ToList();
        this.FilteredFriendList = temp.ToArray();

        Array.ForEach(FilteredFriendList, delegate (Profile x)
        {
            x.IsFacebookFriend = x.FBId != null ? FBFriendList.Contains(x.FBId) : false;
        });
        this.ViewModelSearchDidComplete.Invoke();
    }



	
}

/*
 * Loads community profiles page by page and runs name searches through HTTPAPI, keeping browse
 * results in CommunityList and search results in SearchList. isSearchModeOn decides which list the
 * index getters read. Each response is turned into Profile objects and either replaces or extends
 * its list, and the shared footer object stays as the last entry while the latest page was full.
 * Awake must create both lists before any response arrives, and ViewModelUpdated and
 * ViewModelDataError must be set first because they are invoked without a null check.
 */
using System;
using System.Collections.Generic;
using EvleTra;
using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using System.Linq;
using Newtonsoft.Json.Linq;


public class CommunityListViewModel : TELSAREXBaseScriptableObject
{
    public UnityAction ViewModelUpdated;
    public UnityAction ViewModelDataError;
    public List<object> CommunityList;
    public List<object> SearchList;

    public bool isLoaded;
    public bool hasMorePages;
    public bool isSearchModeOn;

    public CommunityListCriteria currentCriteria;

    /// <summary>
    /// A response of exactly this many items is taken to mean another page may exist.
    /// </summary>
    const int PageSize = 48;
    /// <summary>
    /// Zero-based page of the current search; it is reset by SearchForFriend and decides whether
    /// OnSearchComplete replaces or extends SearchList.
    /// </summary>
    int searchPageIndex;

    private void Awake()
    {
        CommunityList = new List<object>();
        SearchList = new List<object>();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void GetCommunity(CommunityListCriteria criteria)
    {
        // Leaving search mode makes the getters read CommunityList. The criteria object is kept
        // and later changed in place by FetchMorePages.
        isLoaded = false;
        isSearchModeOn = false;

        currentCriteria = criteria;
        HTTPAPI.Instance.GetCommunity(currentCriteria, OnDataLoaded, OnDataLoadError);
    }

    public void FetchMorePages()
    {
        // Advances the stored criteria and writes the page number as a string, so PageIndex 0
        // becomes 1 and "page" becomes "1". Any PageIndex above 0 makes OnDataLoaded append
        // instead of replace.
        currentCriteria.PageIndex++;
        currentCriteria.Parameters["page"] = "" + currentCriteria.PageIndex;

        HTTPAPI.Instance.GetCommunity(currentCriteria, OnDataLoaded, OnDataLoadError);
    }

    public void SearchForFriend(string friendName)
    {
        if(string.IsNullOrEmpty(friendName))
        {
            isSearchModeOn = false;

            if(CommunityList != null)
            {
                // The footer entry is appended only after a full page, so a list that ends with it
                // has more pages.
                hasMorePages = CommunityList.LastOrDefault() is FooterCellData;
                ViewModelUpdated();
            }
            else
            {
                // Reached only when CommunityList is null; it reloads with the stored criteria.
                GetCommunity(currentCriteria);
            }
            
            return;
        }

        // Starting at page 0 makes OnSearchComplete replace SearchList instead of appending.
        searchPageIndex = 0;
        isSearchModeOn = true;
        isLoaded = false;
        HTTPAPI.Instance.SearchCommunity(friendName, searchPageIndex, OnSearchComplete, OnSearchError);
    }

    public void FetchMorePagesForSearch(string friendName)
    {
        // The name is not stored, so callers must pass the same name as the search in progress.
        searchPageIndex++;
        HTTPAPI.Instance.SearchCommunity(friendName, searchPageIndex, OnSearchComplete, OnSearchError);
    }

    /// <summary>
    /// The index is the flat index from CommunityListCell (row * 4 + column), read from whichever
    /// list the current mode selects.
    /// </summary>
    public string GetFriendIdAtIndex(int index)
    {
        Profile profile = null;

        if(isSearchModeOn)
        {
            profile = (Profile)SearchList[index];
        }
        else
        {
            profile = (Profile)CommunityList[index];
        }

        if (profile != null)
        {
            return profile.Id;
        }
        else
        {
           return null;
        }
    }

    public Profile GetFriendProfileAtIndex(int index)
    {
        Profile profile = null;

        if (isSearchModeOn)
        {
            profile = (Profile)SearchList[index];
        }
        else
        {
            profile = (Profile)CommunityList[index];
        }

        if (profile != null)
        {
            return profile;
           
        }
        else
        {
            return null;
        }
    }

    public void OnDataLoaded(JArray dataArray)
    {
        if(dataArray != null && dataArray.Count > 0)
        {
            List<object> newList = new List<object>();
            foreach (JObject json  in dataArray)
            {
                Profile profile = new Profile(json);
                newList.Add(profile);
            }

            // The last entry here is the footer added after the previous full page. With 48
            // profiles and the footer (49 entries), a later page of 10 drops the footer and leaves
            // 58 entries, and no footer is added back.
            if (currentCriteria.PageIndex > 0)
            {
                CommunityList.RemoveAt(CommunityList.Count - 1);
                CommunityList.AddRange(newList);
            }
            else
            {
                CommunityList.Clear();
                CommunityList.AddRange(newList);
            }
        }
        else if (dataArray != null && dataArray.Count == 0)
        {
            // An empty first page clears the list; an empty later page only drops the footer entry.
            if (currentCriteria.PageIndex > 0)
            {
                CommunityList.Remove(Singleton<FooterCellData>.Instance);
            }
            else
            {
                CommunityList.Clear();
            }
        }

        // Only this response's size counts: 48 items append the footer, and fewer leave it off.
        hasMorePages = (dataArray.Count == PageSize);

        if (hasMorePages)
        {
            CommunityList.Add(Singleton<FooterCellData>.Instance);
        }

        isLoaded = true;
        ViewModelUpdated();
    }

    /// <summary>
    /// The message text is dropped, so listeners learn only that loading failed.
    /// </summary>
    public void OnDataLoadError(string str)
    {
        ViewModelDataError();
    }

    public void OnSearchComplete(JArray dataArray)
    {

        // Mirrors OnDataLoaded for SearchList, with searchPageIndex choosing between replace and
        // append. hasMorePages is shared with browse mode, so clearing the search recomputes it
        // from CommunityList.
        if (dataArray != null && dataArray.Count > 0)
        {
            List<object> searchlist = new List<object>();
            foreach (JObject json in dataArray)
            {
                Profile profile = new Profile(json);
                searchlist.Add(profile);
                
            }

            if (searchPageIndex > 0)
            {
                SearchList.RemoveAt(SearchList.Count - 1);
                SearchList.AddRange(searchlist);
            }
            else
            {
                SearchList.Clear();
                SearchList.AddRange(searchlist);
            }
        }
        else if (dataArray != null && dataArray.Count == 0)
        {
            if (searchPageIndex > 0)
            {
                SearchList.Remove(Singleton<FooterCellData>.Instance);
            }
            else
            {
                SearchList.Clear();
            }
        }

        hasMorePages = (dataArray.Count == PageSize);

        if (hasMorePages)
        {
            SearchList.Add(Singleton<FooterCellData>.Instance);
        }

        isLoaded = true;
        ViewModelUpdated();
    }

    public void OnSearchError(string str)
    {
        ViewModelDataError();
    }
}

/*
 * Handles three leaderboard tabs numbered 0 to 2. It makes every button visible, sets the chosen
 * one's alpha to 0, and reports the chosen index through OnTabChanged. PreviousTab starts at 3 as
 * a not-yet-set mark: the first SelectTab stores the new tab there, and later calls store the tab
 * being left.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EvleTra;

public class LeaderBoardTabPanel : MonoBehaviour
{
    public Button MyLeagueButton;
    public Button MyFriendsButton;
    public Button Top100Button;

    public UnityAction<int> OnTabChanged;


    public int SelectedTab;
    public int PreviousTab = 3;


    // Use this for initialization
    void Start()
    {
        SelectTab(0);
    }

    public void SelectTab(int selectedTab)
    {

        MyLeagueButton.gameObject.SetAlpha(1);
        MyFriendsButton.gameObject.SetAlpha(1);
        Top100Button.gameObject.SetAlpha(1);

        if (PreviousTab==3)
        {
            PreviousTab = selectedTab;
        }else
        {
            PreviousTab = SelectedTab;
        }

        SelectedTab = selectedTab;

        if (SelectedTab==0)
        {     
            MyLeagueButton.gameObject.SetAlpha(0);
        }
        else if (SelectedTab == 1)
        {
            MyFriendsButton.gameObject.SetAlpha(0);
        }
        else if (SelectedTab == 2)
        {
            Top100Button.gameObject.SetAlpha(0);
        }

        if (OnTabChanged != null)
            OnTabChanged(SelectedTab);

    }
}

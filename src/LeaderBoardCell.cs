/*
 * Fills a reused leaderboard table cell from a LeaderboardItem: name, rank, coin count, avatar,
 * VIP marks, and a highlight on the local player's row. SetData serves every row, but it clears
 * the cell and chooses the prize image and own-row indicator only for rows not flagged IsTop3.
 * SetFriendData runs SetData, then shows a crown and an indicator sprite picked by rank for
 * top-three rows.
 */
using UnityEngine;
using Prinovio;
using EvleTra;
using UnityEngine.UI;

public class LeaderBoardCell : TableViewCell, ITableViewCell
{
    public Text Username;
    public Text Rank;
    public Text Coin;
    public TELSAREXAvatarLoader Avatar;

    public Image MyRankIndicator;
    public Image PrizeImage;
    public Image Crown;

    public Sprite[] CrownSprites;
    public Sprite[] IndicatorSprites;
    public Sprite[] PrizeSprites;

    public GameObject VipBackground;
    public GameObject VipBadge;

    private Color DefaultTextColor;


    private Color MyTextColor;

    private LeaderboardItem cellData;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// The colors are set in Awake so that ClearUI and SetData can use them even before Start runs.
    /// </summary>
    void Awake()
    {
        DefaultTextColor = ExtensionMethods.ToColor("#fefefeff");
        MyTextColor = ExtensionMethods.ToColor("#bafe00ff");
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void ClearUI()
    {
        if (PrizeImage != null)
            PrizeImage.gameObject.SetActive(false);

        Username.text = string.Empty;
        Username.color = DefaultTextColor;
        Rank.text = string.Empty;
        Coin.text = string.Empty;
        Avatar.ClearUI();
        MyRankIndicator.gameObject.SetActive(false);
    }

    public void NotifyBecameVisible()
    {
    }

    public void SetData(System.Object data)
    {
        cellData = (LeaderboardItem)data;

        // Only rows not flagged IsTop3 are cleared. Top-three rows keep their previous prize and
        // indicator state, which SetFriendData then sets.
        if (!cellData.IsTop3)
            ClearUI();

        Username.text = cellData.Profile.Name.ToUpperTR().Truncate(10);
        Username.color = DefaultTextColor;
        Rank.text = cellData.Rank.FormatTR();
        Coin.text = cellData.Profile.Coin.FormatTR();

        if (!cellData.IsTop3)
            if (PrizeImage != null)
            {
                // Ranks 1 to 3 map to PrizeSprites indexes 0 to 2. For example, rank 2 shows
                // PrizeSprites[1], while rank 0 or rank 4 and up hides the prize.
                PrizeImage.gameObject.SetActive(cellData.Rank > 0 && cellData.Rank < 4);
                if (cellData.Rank > 0 && cellData.Rank < 4)
                    PrizeImage.overrideSprite = PrizeSprites[cellData.Rank - 1];
            }

        Avatar.SetAvatar(cellData.Profile, true);

        if (!cellData.IsTop3)
            MyRankIndicator.gameObject.SetActive(cellData.Profile.Id == ProfileViewModel.Instance.MyProfile.Id);

        // This overrides the default color set above, so the local player's name is highlighted
        // whatever the row type.
        Username.color = cellData.Profile.Id == ProfileViewModel.Instance.MyProfile.Id ? MyTextColor : DefaultTextColor;


        if (cellData.Profile.isVip)
        {
            VipBackground.SetActive(true);
            VipBadge.SetActive(true);
        }
        else
        {

            VipBackground.SetActive(false);
            VipBadge.SetActive(false);

        }
    }

    public void SetFriendData(System.Object data)
    {
        SetData(data);
        LeaderboardItem item = (LeaderboardItem)data;
        if (item.IsTop3)
        {
            // Crown and indicator sprites are indexed by Rank - 1, so a top-three row with rank 3
            // reads index 2.
            Crown.sprite = CrownSprites[item.Rank - 1];
            Crown.gameObject.SetActive(true);
        }

        // For top-three rows only the indicator's sprite changes here; whether it is shown stays
        // as it was.
        if (item.IsTop3)
            MyRankIndicator.sprite = IndicatorSprites[item.Rank - 1];
        else
            MyRankIndicator.gameObject.SetActive(item.Profile.Id == ProfileViewModel.Instance.MyProfile.Id);
    }
}

/*
 * Shows the league reward popup. Start reads league, rank and prize from the player's profile
 * once, clears that reward, fills the texts and picks wing and crown sprites by rank. Closing
 * works only after LetItClose has been called, and then fades the popup out and destroys it. Share
 * posts the reward to Facebook, or shows an alert when no Facebook account is linked.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using EvleTra;
using Assets.Scripts.BaseObjects;
using Facebook.Unity;

public class LeaderboardRewardPrefab : EvleTra.TELSAREXBaseMonoBehaviour
{
    public Sprite[] CrownSprites, WingSprites0, WingSprites1, WingSprites2;
    public TELSAREXAvatarLoader Avatar;
    public Image Crown;
    
    public Image[] LeftWings, RightWings;
    
    public Text HeaderText, PrizeText, RankText;

    bool CanClose = false;

    /// <summary>
    /// Fallback values shown when the profile or its reward is missing.
    /// </summary>
    int League = 20, Rank = 1, Prize = 20;

    void Start()
    {
        CanClose = false;
        if (ProfileViewModel.Instance.MyProfile != null && ProfileViewModel.Instance.MyProfile.LeaderboardReward != null)
        {
            League = ProfileViewModel.Instance.MyProfile.LeaderboardReward.League;
            Rank = ProfileViewModel.Instance.MyProfile.LeaderboardReward.Rank;
            Prize = ProfileViewModel.Instance.MyProfile.LeaderboardReward.Reward;
            Avatar.SetAvatar(ProfileViewModel.Instance.MyProfile, false, false);
            // Consumes the reward so it is not shown again.
            ProfileViewModel.Instance.MyProfile.LeaderboardReward = null;
        }

        HeaderText.text = League + ". LİG";
        RankText.text = Rank.FormatTR() + ".";
        PrizeText.text = Prize.FormatTR();

        // Rank 1, 2 or 3 selects WingSprites0, 1 or 2, and the first three sprites of that set go
        // to both wing rows. The crown uses CrownSprites[Rank - 1], so rank 2 takes
        // CrownSprites[1].
        Sprite[] sprites = GetSpritesByRank(Rank);

        for (int i = 0; i < 3; i++)
        {
            LeftWings[i].overrideSprite = sprites[i];
            RightWings[i].overrideSprite = sprites[i];
        }

        Crown.overrideSprite = CrownSprites[Rank - 1];

    }

    Sprite[] GetSpritesByRank(int rank)
    {
        if (rank == 1)
            return WingSprites0;
        else if (rank == 2)
            return WingSprites1;
        else if (rank == 3)
            return WingSprites2;
        else
            return null;
    }

    public void LetItClose()
    {
        CanClose = true;
    }

    public void Close()
    {
        if (!CanClose)
            return;

        // Reset first so a second tap cannot start another fade; a CanvasGroup is added so the
        // whole popup fades together.
        CanClose = false;
        LeanTween.alphaCanvas(gameObject.AddComponent<CanvasGroup>(), 0f, 0.3f).setOnComplete(() =>
		{
			if (this == null || gameObject == null)
				return;

			Destroy(gameObject);
		});
    }



    public void Share()
    {
        // An FBId of "undefined" marks a player without a linked account.
        if (ProfileViewModel.Instance.MyProfile.FBId == "undefined")
        {
            AlertWindow.Instance().ShowAlertOk("PAYLAŞ", "Ana sayfadan Facebook hesabını bağlayarak paylaşımda bulunabilirsin", null);
        }
        else
        {
            if (FB.IsInitialized)
                DisplayShareScreen();
            else
                FB.Init(DisplayShareScreen);

        }
    }

    void DisplayShareScreen()
    {
        FacebookManager fbmanager = FacebookManager.Instance;
        OKConstants.FBWallPostType type = OKConstants.FBWallPostType.LeadearboardReward;

		Dictionary<string, string> replaceData = new Dictionary<string, string>();
        replaceData.Add("gem", Prize.FormatTR());
        replaceData.Add("rank", Rank.ToString());

        StartCoroutine(fbmanager.ShareScreen(type, replaceData));
    }

}

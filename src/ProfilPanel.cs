/*
 * Shows a player profile as a panel that slides in from the right, with stats, avatar, online
 * state, a filterable inventory and like, friend, gift, report, chat and go-to-table controls. The
 * opener calls SetData with a player id; after the slide-in it requests the profile over HTTP, and
 * ProfileSuccess fills the texts, subscribes to notifications and creates a ProfilePanelViewModel,
 * which calls InventoryUpdated back to build the inventory row. Own and other players' profiles
 * differ in the controls shown and the notifications handled, chosen by comparing ids with the
 * shared MyProfile. Social actions go out through WSAPI, and the answers come back as
 * notifications that patch the cached profile and button sprites. Start registers the panel with
 * the scene manager's on-screen list, and closeProfile removes it and slides the panel out before
 * destroying it.
 */
using System;
using System.Collections.Generic;
using EvleTra;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.APIs;
using Newtonsoft.Json;
using Assets.Scripts.BaseObjects;

public class ProfilPanel : TELSAREXBaseMonoBehaviour
{

    public Text nameText;
    public Text levelText;
    public Text wonText;
    public Text totalGameText;
    public Text okeyText;
    public Text percentText;
    public Text doubleText;

    public Image levelImage;
    public Text friendText;
    public Text likeText;
    public TELSAREXAvatarLoader AvatarLoader;

    public GameObject inventoryItemPrefab;
    public GameObject inventoryItemVipPrefab;
    public GameObject inventorySeparator;
    public GameObject inventorySeparatorVip;
    public RectTransform inventory;
    public UnityAction closeFunc;

    /// <summary>
    /// Created in ProfileSuccess and destroyed explicitly in OnDestroy, because as a
    /// ScriptableObject it is not destroyed along with this GameObject.
    /// </summary>
    private ProfilePanelViewModel viewModel;

    // UI Components
    public GameObject header;
    public GameObject infoPanel;
    public GameObject statsPanel;
    public GameObject giftPanel;
    public GameObject indicator;
    public Image image;
    public GameObject gemPanel;
    public GameObject goldPanel;

    public GameObject goldPanelOther;
    public Text goldTextOther;

    public Button settingsButton;
    public Button menuButton;

    public Image usingItemImage;
    public Image cueImage;
    public Image cardImage;

    public Image onlineImage;

    public Dropdown GiftsDropdown;
    public GameObject Content;
    public GameObject SectionInstance;

    public GameObject upgradedItemReward;
    public Text giftHeaderText;

    public Button cueButton;
    public Button cardButton;
    public Button usingButton;

    public GameObject SendGiftPanel;
    public GameObject GotoTablePanel;

    public Button likeButton;
    public Button friendButton;

    public ReportMenu reportMenu;
    public ReportPopup reportPopup;

    public Image GotoTableDisableImage;
    /// <summary>
    /// Built in Start with four entries whose indexes match the dropdown index and the cases of the
    /// switch in InventoryUpdated.
    /// </summary>
    private EvleTra.ItemCategory[] categories;
    public Sprite Dislike, Like, Add, Remove, Friend;
    public Sprite Online, OnlineVip, Offline;

    public GameObject sendGiftButton;

    public HintsPanel UpgradeHint;
    public HintsPanel PotHint;
    public SettingsPanel SettingsPopup;

    private GameObject item;
    private GameObject separator;
    private string[] contentData;

    /// <summary>
    /// Item and separator objects of the current inventory row; null until the first build, and
    /// clearList sets them back to null before each rebuild.
    /// </summary>
    private List<GameObject> items = null;
    private List<GameObject> extraItems = null;
    private List<GameObject> separators = null;
    private List<GameObject> extraSeparators = null;

    /// <summary>
    /// Number of blank slots needed to pad the row to five; negative when more than five items are
    /// shown.
    /// </summary>
    private int extraFields = 0;

    private EvleTra.Profile profile;

    /// <summary>
    /// Set from the loaded profile; IsMe compares against it, so before the profile loads it is
    /// null.
    /// </summary>
    private string id;

    /// <summary>
    /// Index into categories of the active filter; 0 shows the whole inventory.
    /// </summary>
    private int selectedDropDownIndex = 0;
    private bool isFiltered;
    private List<EvleTra.Item> filteredList;

    /// <summary>
    /// Static and shared by every panel; reset to null when the slide-in finishes and in
    /// closeProfile.
    /// </summary>
    private static GameObject instance;
    /// <summary>
    /// Makes the pot hint appear at most once per panel.
    /// </summary>
    private bool isHintsShown = false;
    /// <summary>
    /// Handle returned by AddToOnScreenList in Start, used by AmIOnTop.
    /// </summary>
    private int sceneId = 0;

    public RectTransform FlagTransform;
    public GameObject AvatarObj;
    public Sprite SeperatorVipSprite;

    public UIPrivateChat PrivateChatPanel;
    public PrivateChatButtonScript ChatButton;
    public GameObject AvatarDumpPlace;

    private void Awake()
    {
        // A second panel is destroyed only while instance is still set, which is from this Awake
        // until the slide-in tween completes or the panel closes.
        if (instance == null)
            instance = gameObject;
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    void UserReportError(Notification obj)
    {
        // "already_reported" gets the same positive message as a successful report; any code other
        // than the two handled shows no message, though the popup is still hidden.
        if (obj.Data.ToString() == "already_reported")
        {
            InfoMessageManager.Instance.DisplayPositiveMessage("Raporun başarıyla alındı. En kısa sürede inceleyeceğiz.", OKConstants.InfoMessageType.AvatarUploadSuccess);
        }
        else if (obj.Data.ToString() == "report_limit_exceeded")
        {
            InfoMessageManager.Instance.DisplayNegativeMessage("Günlük raporlama limitini doldurdun.", OKConstants.InfoMessageType.ConnectionError);
        }
        reportPopup.Hide();
    }

    void UserReported(Notification obj)
    {
        InfoMessageManager.Instance.DisplayPositiveMessage("Raporun başarıyla alındı. En kısa sürede inceleyeceğiz.", OKConstants.InfoMessageType.AvatarUploadSuccess);
        reportPopup.Hide();
    }

    void ProfileUnliked(Notification obj)
    {
        // The cached profile is patched locally rather than reloaded; the button then shows the
        // Like sprite so that pressing it likes again.
        profile.IsLiked = false;
        profile.LikeCount--;
        likeText.text = profile.LikeCount.FormatTR();
        likeButton.GetComponent<Image>().sprite = Like;
    }

    void ProfileLiked(Notification obj)
    {
        profile.IsLiked = true;
        profile.LikeCount++;
        likeText.text = profile.LikeCount.FormatTR();
        likeButton.GetComponent<Image>().sprite = Dislike;
    }

    void FriendRemoved(Notification obj)
    {
        // Decrements the displayed friend count locally, matching the increment in
        // FriendRequestSent.
        profile.IsFriend = false;
        profile.FriendCount--;
        friendText.text = profile.FriendCount.FormatTR();
        friendButton.GetComponent<Image>().sprite = Add;
        InfoMessageManager.Instance.DisplayPositiveMessage("Kullanıcı arkadaşlarından çıkarıldı.", OKConstants.InfoMessageType.AvatarUploadSuccess);
    }

    void FriendRequestSent(Notification obj)
    {
        FriendRequest freq = (FriendRequest)obj.Data;
        // Status comes from the server: "added_friend" increments the count, "already_friend" sets
        // the flag without touching the count, and any other status means a pending request, so
        // only a message is shown.
        switch (freq.Status)
        {
            case "added_friend":
                profile.IsFriend = true;
                profile.FriendCount++;
                friendText.text = profile.FriendCount.FormatTR();
                friendButton.GetComponent<Image>().sprite = Remove;
                InfoMessageManager.Instance.DisplayPositiveMessage("Arkadaş eklendi.", OKConstants.InfoMessageType.AvatarUploadSuccess);
                break;
            case "already_friend":
                profile.IsFriend = true;
                friendButton.GetComponent<Image>().sprite = Remove;

                break;
            default:
                InfoMessageManager.Instance.DisplayPositiveMessage("Arkadaşlık isteği gönderildi.", OKConstants.InfoMessageType.AvatarUploadSuccess);
                break;
        }
    }

    public void GoToTableReceived(Notification notification)
    {
        // Notifications reach panels that are not on top; only the topmost one reacts.
        if (!AmIOnTop())
            return;
        EvleTra.Table table = (EvleTra.Table)notification.Data;
        // The panel is closed and removed from the scene list before the game scene is loaded,
        // with the table handed to GameSceneController under the key "table".
        closeProfile();
        Singleton<EvleTra.SceneManager>.Instance.SetParam(typeof(GameSceneController), "table", table);
        Singleton<EvleTra.SceneManager>.Instance.GotoGameScene();
    }

    public void GoToTableErrorReceived(Notification notification)
    {
        if (!AmIOnTop())
            return;

        InfoMessageManager.Instance.DisplayNegativeMessage("Kullanıcı masadan ayrıldı.", OKConstants.InfoMessageType.ChangeNickNameError);
    }

    private void OnDestroy()
    {
        // Calls the base class cleanup before the view model is destroyed.
        base.OnDestroy();
        Destroy(viewModel);
    }

    void Start()
    {
        // Registered before base.Start runs, so sceneId is ready before any notification handler
        // calls AmIOnTop.
        sceneId = Singleton<EvleTra.SceneManager>.Instance.AddToOnScreenList();
        base.Start();

        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeIn);

        isFiltered = false;

        GameAnalyticsManager.Instance.TrackDesignEvent("PageView:" + GetType().Name);

        var rt = gameObject.GetComponent<RectTransform>();
        // With the pivot at the bottom left, the position Screen.width puts the panel just off the
        // right edge; the tween then brings it to 0 over 0.4 seconds.
        rt.pivot = new Vector2(0, 0);
        gameObject.transform.position = new Vector2(Screen.width, 0);
        LeanTween.moveX(gameObject, 0, 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            instance = null;
        });

        // Marks the scene underneath inactive; closeProfile sets it back to true.
        Singleton<EvleTra.SceneManager>.Instance.IsSceneActive = false;

        contentData = new string[] { };

        Color c = image.color;
        c.a = 255f;
        image.color = c;

        // The order here must match the switch in InventoryUpdated: 0 all, 1 cards, 2 cues, 3
        // wearable items that are neither card nor cue.
        categories = new EvleTra.ItemCategory[4];
        categories[0] = new EvleTra.ItemCategory();
        categories[0].Title = "TÜMÜ";
        categories[0].Type = OKConstants.ItemCategory.Empty;
       
        categories[1] = new EvleTra.ItemCategory();
        categories[1].Title = "TAŞ";
        categories[1].Type = OKConstants.ItemCategory.Card;

        categories[2] = new EvleTra.ItemCategory();
        categories[2].Title = "ISTAKA";
        categories[2].Type = OKConstants.ItemCategory.Cue;

        categories[3] = new EvleTra.ItemCategory();
        categories[3].Title = "HEDİYE";
        categories[3].Type = OKConstants.ItemCategory.Entertainment;

        // The callback is assigned before SetData and the label is set by hand to the title of
        // index 0.
        GiftsDropdown.OnChanged = OnDropdownChanged;
        GiftsDropdown.SetData(categories);
        GiftsDropdown.Label.text = "TÜMÜ";
        if (AvatarObj != null)
        {


            // The avatar is hidden behind a placeholder until the flag tween, delayed 0.6 seconds,
            // finishes; the callback checks AvatarDumpPlace because the panel may already be
            // destroyed by then.
            AvatarObj.SetActive(false);
            AvatarDumpPlace.SetActive(true);
            if (FlagTransform != null)
            {

                LeanTween.moveY(FlagTransform, 225, 0.4f).setEase(LeanTweenType.easeSpring).setDelay(0.6f).setOnComplete(() =>
                {
                    if (AvatarDumpPlace == null)
                        return;
                    AvatarDumpPlace.SetActive(false);
                    AvatarObj.SetActive(true);
                    LeanTween.scale(nameText.gameObject, new Vector3(1, 1, 1), 0.4f).setEase(LeanTweenType.easeInCubic);
                });
            }
            // FindObjectsOfType returns every active GameObject in the loaded scenes, and each one
            // named "dpdseperator" gets the VIP separator sprite.
            var allObjects = GameObject.FindObjectsOfType<GameObject>();
            foreach (var sceneObject in allObjects)
            {
                if (sceneObject.name == "dpdseperator")
                    sceneObject.GetComponent<Image>().sprite = SeperatorVipSprite;
            }
        }
    }

    /// <summary>
    /// Escape closes the panel only while it is the topmost screen: not under another screen, nor
    /// again during its own slide-out, when closeProfile has already taken it off the list.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && AmIOnTop())
        {
            closeProfile();
            return;
        }
    }

    #region "Data Operations"

    /// <summary>
    /// Must be called by the opener with the player id; own and other profiles differ in which
    /// controls are shown, and the gold texts are hidden until the matching branch enables them.
    /// </summary>
    public void SetData(string playerIdStr)
    {
        gemPanel.SetActive(false);
        goldPanel.SetActive(false);
        goldPanelOther.SetActive(false);


        if (playerIdStr == Singleton<ProfileViewModel>.Instance.MyProfile.Id)
        {
            gemPanel.SetActive(true);
            goldPanel.SetActive(true);
            SendGiftPanel.SetActive(false);
            GotoTablePanel.SetActive(false);

            friendButton.GetComponent<Image>().sprite = Friend;

            settingsButton.gameObject.SetActive(true);
            menuButton.gameObject.SetActive(false);

            reportMenu.gameObject.SetActive(false);
            ChatButton.gameObject.SetActive(false);

        }
        else
        {
            goldPanelOther.SetActive(true);
            settingsButton.gameObject.SetActive(false);
            menuButton.gameObject.SetActive(true);

            reportMenu.gameObject.SetActive(true);
            SendGiftPanel.SetActive(true);
            GotoTablePanel.SetActive(true);
            ChatButton.gameObject.SetActive(true);
        }

        // The request starts after 0.4 seconds, the same length as the slide-in tween in Start.
        LeanTween.delayedCall(0.4f, () =>
        {
            Singleton<EvleTra.SceneManager>.Instance.IsSceneActive = false;
            if (playerIdStr == Singleton<ProfileViewModel>.Instance.MyProfile.Id)
            {
                Singleton<HTTPAPI>.Instance.GetMyProfile(playerIdStr, ProfileSuccess, ProfileError);
            }
            else
            {
                Singleton<HTTPAPI>.Instance.GetProfile(playerIdStr, ProfileSuccess, ProfileError);
            }
        });
    }

    void ProfileSuccess(EvleTra.Profile p)
    {
        // Uses Unity's overloaded equality, so a reply that arrives after the panel was destroyed
        // is ignored.
        if (this == null || gameObject == null)
            return;
        
        profile = p;
        id = profile.Id;

        PrivateChatPanel.SetSelectedSession(profile);

        // The name is cut to 12 characters before being upper-cased.
        nameText.text = profile.Name.Truncate(12).ToUpperTR();
        levelText.text = profile.Level.FormatTR();

        friendText.text = profile.FriendCount.FormatTR();
        likeText.text = profile.LikeCount.FormatTR();
        wonText.text = profile.TotalWon.FormatTR();
        var TotatGameCount = profile.TotalLost + profile.TotalWon;
        totalGameText.text = TotatGameCount.FormatTR();
        okeyText.text = profile.PotCount.FormatTR();
        doubleText.text = profile.DoubleWonCount.FormatTR();

        // Integer division truncates: 30 won and 10 lost gives 3000 / 40 = 75, while 1 won and 2
        // lost gives 100 / 3 = 33. With no wins the division is skipped and 0 is shown.
        var percent = profile.TotalWon > 0 ? profile.TotalWon * 100 / TotatGameCount : 0;
        percentText.text = "%" + percent.ToString();
        if (indicator != null)
        {
            indicator.SetActive(false);
        }

        Color c = image.color;
        c.a = 255f;
        image.color = c;

        AvatarLoader.SetAvatar(profile, true, false);

        // VIP players get a different online sprite; offline looks the same for both.
        if (profile.isVip == true)
            onlineImage.sprite = profile.isOnline ? OnlineVip : Offline;
        else
            onlineImage.sprite = profile.isOnline ? Online : Offline;

        // Fill is the share of the current level's XP reached, for example 150 / 600 = 0.25.
        levelImage.fillAmount = (float)profile.LevelCompXP / (float)profile.LevelTargetXP;


        // Subscriptions are made each time ProfileSuccess runs: own profiles listen for upgrades,
        // profile and avatar changes, while others listen for social, report and go-to-table
        // results.
        if (IsMe())
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.UpgradeItemData, ItemUpgraded);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.AvatarChanged, AvatarChanged);
        }
        else
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRequestSent, FriendRequestSent);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.FriendRemoved, FriendRemoved);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileLiked, ProfileLiked);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileUnliked, ProfileUnliked);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.UserReported, UserReported);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.UserReportErr, UserReportError);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.GoToTable, GoToTableReceived);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.GoToTableError, GoToTableErrorReceived);
            goldTextOther.text = profile.Coin.FormatTR();
            
            // The disable overlay is hidden only when both RoomId and TableId are positive, the
            // same test GotoTable uses before sending.
            if (profile.GameState != null && profile.GameState.RoomId > 0 && profile.GameState.TableId > 0)
            {
                GotoTableDisableImage.gameObject.SetActive(false);
                
            }
            else
            {
                GotoTableDisableImage.gameObject.SetActive(true);
            }

            if (profile.IsLiked)
            {
                likeButton.GetComponent<Image>().sprite = Dislike;
            }
            else
            {
                likeButton.GetComponent<Image>().sprite = Like;
            }

            if (profile.IsFriend)
            {

                friendButton.GetComponent<Image>().sprite = Remove;
            }
            else
            {
                friendButton.GetComponent<Image>().sprite = Add;
            }
        }

        // The view model is created last, once profile is set, and reports inventory changes
        // through InventoryUpdated.
        viewModel = ScriptableObject.CreateInstance<ProfilePanelViewModel>();
        viewModel.SetData(profile, InventoryUpdated);
        viewModel.AmIOnTop = AmIOnTop;
    }

    bool AmIOnTop()
    {
        // Decided by the scene manager from the sceneId registered in Start; false during the
        // slide-out, after closeProfile has removed the panel from the list.
        return Singleton<EvleTra.SceneManager>.Instance.AmIOnTop(this.sceneId);
    }

    void AvatarChanged(Notification notification)
    {
        // The new URL is written into the shared MyProfile first, because the avatar is then
        // reloaded from that object.
        Singleton<ProfileViewModel>.Instance.MyProfile.AvatarURL = ((SetAvatarResult)notification.Data).url;
        AvatarLoader.SetAvatar(Singleton<ProfileViewModel>.Instance.MyProfile, false, true);
    }

    void ProfileChanged(Notification notification)
    {
        UpdateProfile();
    }

    void UpdateProfile()
    {
        // Reads the name from the shared MyProfile rather than from the notification.
        UpdateUsername(Singleton<ProfileViewModel>.Instance.MyProfile.Name);
        AvatarLoader.SetAvatar(Singleton<ProfileViewModel>.Instance.MyProfile, true, false);
    }

    void UpdateUsername(string username)
    {
        profile.Name = username;
        // Unlike ProfileSuccess, the name is not truncated to 12 characters here.
        nameText.text = profile.Name.ToUpperTR();
    }

    /// <summary>
    /// The parameter shadows the field; its inventory is copied into the cached profile before the
    /// row is rebuilt. Each shown item gets a separator followed by an item object, blank slots pad
    /// the row to five, and one closing separator ends it. Example: 3 items give 3 pairs, 2 blank
    /// pairs and 1 closing separator, 11 children in all.
    /// </summary>
    void InventoryUpdated(EvleTra.Profile profile)
    {

        this.profile.Inventory = profile.Inventory;
        // items is null only before the first build, so older objects are cleared from the second
        // call on.
        if (items != null)
            clearList();
        List<EvleTra.Item> _itemList;
        switch (selectedDropDownIndex)
        {
            case 0:
                _itemList = profile.Inventory;
                break;
            case 1:
                _itemList = profile.Inventory.FindAll(item => item.Category == OKConstants.ItemCategory.Card);
                break;
            case 2:
                _itemList = profile.Inventory.FindAll(item => item.Category == OKConstants.ItemCategory.Cue);
                break;
            case 3:
                _itemList = profile.Inventory.FindAll(item => (item.Category != OKConstants.ItemCategory.Card && item.Category != OKConstants.ItemCategory.Cue && item.Wearable));
                break;
            default:
                _itemList = profile.Inventory;
                break;
        }
        items = new List<GameObject>();
        separators = new List<GameObject>();
        extraSeparators = new List<GameObject>();
        for (int i = 0; i < _itemList.Count; i++)
        {
            GameObject tempSeparator;
            if (profile.isVip)
            {
                tempSeparator = inventorySeparatorVip;
            }
            else
            {
                tempSeparator = inventorySeparator;
            }
            // SetParent with false keeps local layout values, letting the inventory layout place
            // each child in creation order.
            GameObject tempSeparatorItem = Instantiate(tempSeparator, new Vector2(0, 0), Quaternion.identity);
            tempSeparatorItem.transform.SetParent(inventory, false);

            GameObject inventoryItem;
            if (profile.isVip)
            {
                inventoryItem = inventoryItemVipPrefab;
            }
            else
            {
                inventoryItem = inventoryItemPrefab;
            }
            GameObject inventoryItemObject = Instantiate(inventoryItem, new Vector2(0, 0), Quaternion.identity);
            separators.Add(tempSeparatorItem);

            inventoryItemObject.transform.SetParent(inventory, false);

            items.Add(inventoryItemObject);
            // Each real item gets the item data, the owner's profile and openPotBreakPopup as its
            // callback; blank slots below receive no data.
            inventoryItemObject.GetComponent<InventoryItem>().setData(_itemList[i], profile, openPotBreakPopup);
        }

        // With 7 items this is -2, and no blank slots are made.
        extraFields = 5 - _itemList.Count;

        if (extraFields > 0)
        {
            extraItems = new List<GameObject>();
            for (int j = 0; j < extraFields; j++)
            {
                GameObject tempSeparator;
                if (profile.isVip)
                {
                    tempSeparator = inventorySeparatorVip;
                }
                else
                {
                    tempSeparator = inventorySeparator;
                }
                GameObject tempSeparatorItem = Instantiate(tempSeparator, new Vector2(0, 0), Quaternion.identity);
                tempSeparatorItem.transform.SetParent(inventory, false);
                extraSeparators.Add(tempSeparatorItem);

                GameObject inventoryPlaceholder;
                if (profile.isVip)
                {
                    inventoryPlaceholder = inventoryItemVipPrefab;
                }
                else
                {
                    inventoryPlaceholder = inventoryItemPrefab;
                }
                GameObject inventoryItemObject = Instantiate(inventoryPlaceholder, new Vector2(0, 0), Quaternion.identity);
                inventoryItemObject.transform.SetParent(inventory, false);
                extraItems.Add(inventoryItemObject);
            }
        }
        GameObject separatorPrefab;
        if (profile.isVip)
        {
            separatorPrefab = inventorySeparatorVip;
        }
        else
        {
            separatorPrefab = inventorySeparator;
        }
        GameObject separatorObject = Instantiate(separatorPrefab, new Vector2(0, 0), Quaternion.identity);
        separatorObject.transform.SetParent(inventory, false);

        separators.Add(separatorObject);

        // The upgrade hint goes to the first item whose ItemCount reaches a positive
        // RequiredCount, and only on the viewer's own profile.
        for (int x = 0; x < _itemList.Count; x++)
        {
            if (_itemList[x].Upgradeable && _itemList[x].ItemCount >= _itemList[x].RequiredCount && _itemList[x].RequiredCount > 0 && IsMe())
            {
                if (Singleton<HintsManager>.Instance.ShouldSeeUpgradeTip)
                {
                    // Slots 0 to 3 sit at 200 + x * 383, so x = 2 gives 966; slot 4 uses a fixed
                    // 1349 with the hint opening to the bottom right. Items past slot 4 get no
                    // hint, but the loop still stops.
                    if (x < 4)
                    {
                        RectTransform rt = UpgradeHint.GetComponent<RectTransform>();
                        rt.anchoredPosition = new Vector2(200 + x * (383), rt.anchoredPosition.y);
                        UpgradeHint.SetData("YÜKSELT", "Yeterli sayıda ıstaka ve taş kazandığında, seviyelerini yükseltip masadakileri şaşırtabilirsin!", HintLocation.BottomLeft, () =>
                        {
                            Singleton<HintsManager>.Instance.ShouldSeeUpgradeTip = false;
                        });
                    }
                    else if (x == 4)
                    {
                        RectTransform rt = UpgradeHint.GetComponent<RectTransform>();
                        rt.anchoredPosition = new Vector2(1349, rt.anchoredPosition.y);
                        UpgradeHint.SetData("YÜKSELT", "Yeterli sayıda ıstaka ve taş kazandığında, seviyelerini yükseltip masadakileri şaşırtabilirsin!", HintLocation.BottomRight, () =>
                        {
                            Singleton<HintsManager>.Instance.ShouldSeeUpgradeTip = false;
                        });
                    }
                    // Stops at the first eligible item once the tip is due, so at most one upgrade
                    // hint is set per rebuild.
                    break;
                }
            }
            else if (_itemList[x].Category == OKConstants.ItemCategory.Pot && IsMe() && !isHintsShown)
            {
                if (x < 4)
                {
                    RectTransform rt = PotHint.GetComponent<RectTransform>();
                    rt.anchoredPosition = new Vector2(200 + x * 383, rt.anchoredPosition.y);
                    PotHint.SetData("ÇANAK", "Çanağında neler olduğunu merak etmiyor musun?", HintLocation.BottomLeft);
                    isHintsShown = true;
                }
                else if (x == 4)
                {
                    RectTransform rt = PotHint.GetComponent<RectTransform>();
                    rt.anchoredPosition = new Vector2(1349, rt.anchoredPosition.y);
                    PotHint.SetData("ÇANAK", "Çanağında neler olduğunu merak etmiyor musun?", HintLocation.BottomRight);
                    isHintsShown = true;
                }
            }
        }
    }

    void ProfileError(string error)
    {
        // Any load failure closes the panel; the error text is ignored.
        closeProfile();
    }



    private void openPotBreakPopup(EvleTra.Item item)
    {
        // Pot items 5, 6 and 7 are the three pot levels, as in ProfilePanelViewModel.
        PotOpenPanel potOpenPanel = Instantiate(Resources.Load<PotOpenPanel>("PotOpenPanel"));
        // Any id other than 6 or 7 falls through to L1.
        potOpenPanel.SetData(item.Id == 7 ? OKConstants.PotType.L3 : (item.Id == 6 ? OKConstants.PotType.L2 : OKConstants.PotType.L1));
        potOpenPanel.Show();
    }

    private void ItemUpgraded(Notification notification)
    {
        UpgradeItemData upgradeItemData = ((UpgradeItemData)notification.Data);

        // Instantiated without a parent, so the reward object is placed at the scene root; it
        // shows the levels after and before the upgrade.
        GameObject reward = Instantiate(upgradedItemReward, new Vector2(0, 0), Quaternion.identity);

        reward.transform.GetComponent<UpgradedItemReward>().SetData(upgradeItemData.HighLevel, upgradeItemData.LowLevel);
    }

    public void closeProfile()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeOut);
        // Removed from the scene list first, so AmIOnTop is false during the slide-out and neither
        // Escape nor late notifications act on this panel again.
        Singleton<EvleTra.SceneManager>.Instance.RemoveFromSceneList();

        Singleton<EvleTra.SceneManager>.Instance.IsSceneActive = true;
        // Cleared at once so that a new panel can be created while this one slides out.
        instance = null;

        //Destroying profilePanel after it goes off screen.
        LeanTween.moveX(gameObject, Screen.width, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            if (this == null || gameObject == null)
                return;
            Destroy(gameObject);
        });
    }

    public bool IsMe()
    {
        // Compared with the id of the loaded profile, so it stays false until ProfileSuccess has
        // run.
        return Singleton<ProfileViewModel>.Instance.MyProfile.Id == id;
    }

    public void setCardImage(Sprite sprite)
    {
        cardImage.sprite = sprite;
        cardImage.gameObject.SetActive(true);
    }

    public void setCueImage(Sprite sprite)
    {
        cueImage.sprite = sprite;
        cueImage.gameObject.SetActive(true);
    }

    public void setSelectedItemImage(Sprite sprite)
    {
        usingItemImage.sprite = sprite;
        usingItemImage.gameObject.SetActive(true);
        // Also resets the tint to opaque white and shows the using button along with the image.
        usingItemImage.color = new Color(1, 1, 1, 1);
        usingButton.gameObject.SetActive(true);
    }

    public void ShowGiftList()
    {
        GiftList gift;
        // Parented to the object named "Canvas"; the receiver is the loaded profile, so this needs
        // ProfileSuccess to have run.
        gift = Instantiate(Resources.Load<GiftList>("GiftList"), GameObject.Find("Canvas").transform, false);
        gift.SetReceiverId(profile.Id);
    }

    public void ShowSettings()
    {
        SettingsPopup.IsProfileSettings = true;
        SettingsPopup.Show();
    }

    public void LikeProfile()
    {
        // On one's own profile the button opens the list of likers, in its VIP variant if needed;
        // on another profile it sends the opposite of IsLiked, and the count changes only when
        // ProfileLiked or ProfileUnliked arrives.
        if (IsMe())
        {
            string likeListName = "LikeList";
            if (profile.isVip == true)
                likeListName = "LikeListVip";
            LikeList likeList = Instantiate(Resources.Load<LikeList>(likeListName), FindObjectOfType<Canvas>().transform, false);
            likeList.IsVip = profile.isVip;
        }
        else
        {
            Singleton<WSAPI>.Instance.LikeProfile(profile.Id, !profile.IsLiked);
        }
    }

    public void GotoTable()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);

        // Does nothing when the player is not at a table; the outcome arrives as a GoToTable or
        // GoToTableError notification.
        if (profile.GameState != null && profile.GameState.RoomId > 0 && profile.GameState.TableId > 0)
        {
            Singleton<WSAPI>.Instance.GoToTable(profile.GameState.RoomId, profile.GameState.TableId);
        }
    }

    public void SendFriendRequest()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        // On one's own profile this opens the friends center; otherwise it sends the opposite of
        // IsFriend, and the result comes back through FriendRequestSent or FriendRemoved.
        if (IsMe())
        {
            Canvas canvas = FindObjectOfType<Canvas>();
            FriendsCenter friendsCenter = Instantiate(Resources.Load<FriendsCenter>("FriendsCenter"));
            friendsCenter.transform.SetParent(canvas.transform, false);
        }
        else
        {
            Singleton<WSAPI>.Instance.AddFriend(profile.Id, !profile.IsFriend);
        }
    }

    public void ReportUser()
    {
        // The popup reports this id; UserReported and UserReportError hide it again.
        reportPopup.UserId = profile.Id;
        reportPopup.Show();
    }

    void ItemImageErr(string err)
    {
    }

    /// <summary>
    /// Expects items and separators to be set, which the caller checks through items. Destroy takes
    /// effect at the end of the frame, so the old objects remain briefly beside the new ones.
    /// </summary>
    private void clearList()
    {
        for (int i = 0; i < items.Count; i++)
        {
            Destroy(items[i]);
        }

        if (extraItems != null && extraItems.Count > 0)
        {
            for (int i = 0; i < extraItems.Count; i++)
            {
                Destroy(extraItems[i]);
            }
        }

        for (int i = 0; i < separators.Count; i++)
        {
            Destroy(separators[i]);
        }

        if (extraSeparators != null && extraSeparators.Count > 0)
        {
            for (int i = 0; i < extraSeparators.Count; i++)
            {
                Destroy(extraSeparators[i]);
            }

            extraSeparators.Clear();
        }
        items = null;
        extraItems = null;
        extraSeparators = null;
        separators.Clear();
        separators = null;

    }
    /// <summary>
    /// The arguments are ignored; Filter reads SelectedIndex from the dropdown itself.
    /// </summary>
    void OnDropdownChanged(int index, object data) => Filter();


    #endregion


    public void Filter()
    {
        // The list is rebuilt only when the index actually changes, and the header shows that
        // category's title.
        if (GiftsDropdown.SelectedIndex != selectedDropDownIndex)
        {
            giftHeaderText.text = categories[GiftsDropdown.SelectedIndex].Title;
            selectedDropDownIndex = GiftsDropdown.SelectedIndex;
            // Before the profile has loaded, the list is built with this category when it comes.
            if (profile != null)
                InventoryUpdated(profile);
        }
    }
    public void changeDropDownSelected(int selected)
    {
        // Filter compares the dropdown's SelectedIndex with selectedDropDownIndex, so the row is
        // rebuilt when Filter next runs with the new index.
        GiftsDropdown.ChangeSelectedItem(selected);
    }
}

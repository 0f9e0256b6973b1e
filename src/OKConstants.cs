namespace OKConstants
{
    /// <summary>
    /// Hub message ids for NotificationCenter. Every value is distinct, because subscriptions are
    /// tracked per type with List.Contains.
    /// </summary>
    public enum NotificationType
    {
        AssetBundleLoadError, AssetBundleLoaded, AvatarChanged, BannerRewardClaimed, BreakPotData, CanRenderNow,
        ChatMessageReceived, ChatMessagesReceived, ChatMesssageSent, ChatSessionDeleted, ChatSessionInfoReceived,
        ChatSessionsChanged, ChatSessionsReceived, ConfigError, ConvertGemDataReceived, CountDownForStart, CruseBroken,
        CruseJugDataReady, CruseJugDataRecieved, DailyBonusChanged, DailyBonusClaimed, DailyBonusReceived,
        DisplayFriends, DisplayLeaderboard, DisplayProfile, DisplayShop, EmojiReceived, EmojiSent, FriendCenterClosed,
        FriendLoggedIn, FriendRemoved, FriendRequestAccepted, FriendRequestReceived, FriendRequestRejected,
        FriendRequestSent, FriendRequestsReceived, FriendsDataReceived, FriendsLeaderboardReceived,
        FriendsNeedAttention, GameOver, GameStateReceived, GoDouble, GoLastSeat, GoLastSeatError, GoToTable,
        GoToTableError, GuestCanTransformError, GuestCanTransformOk, GuestTransformFbError, GuestTransformFbOk,
        HideOverlay, IAPurchase, IAPurchaseFailed, InviteFriendsResultReceived, InviteTableOk, InviteTableReceived,
        InvitedFriendsReceived, ItemChanged, ItemSelected, JoinTableError, JoinedRoom, JoinedTable, JugBroken,
        KickedFromTable, LeaderboardDataReceived, LeaderboardError, LeftRoom, LikeListReceived, LobbyReceived,
        LoggedIn, LoggedOut, LoginBanned, LoginError, MultipleConnections, NextMove, NextTurn, OwnerChanged,
        PlayError, PlayerGoingDouble, PlayerJoined, PlayerLeft, PlayerSit, PlayerStand, PrivacyStatusRecieved,
        ProfileBlockedReceived, ProfileChanged, ProfileExtraReceived, ProfileLiked, ProfileReceived,
        ProfileSettingsRecieved, ProfileUnliked, QuickPlayError, QuickPlayResult, ReachibilityChanged, ReceivedGift,
        ResetTable, RoomPlayerSit, RoomPlayerStand, RoomTableGameEnded, RoomTableGameStarted, SendChatMessageError,
        SendGiftError, SendGiftResult, SetNickNameRecieved, SevenDaysBonusClaimResult, SevenDaysBonusRecieved,
        ShopDataReady, ShowBannedAlert, ShowOverlay, SitTable, SitTableError, SitTableErrorNotVIP, SocketConnected,
        SocketDisconnected, StandTable, StartGame, StartGameResult, StorePurchase, StorePurchaseFailed,
        TableChatMsgReceived, TableChatMsgSended, TableChatMsgs, TableInviteListReceived, TimeoutTurn, Top100Received,
        UpdateRequired, UpgradeItemData, UserBlocked, UserReportErr, UserReported, UserUnblocked
    }

    /// <summary>
    /// Sound effects; AudioManager.PlaySound has one case and one clip array per member.
    /// </summary>
    public enum AudioType
    {
        AudioCardDrawn, AudioCardThrown, AudioCardToDeck, AudioEndGame, ChatMessage, CoinDecrase, CoinIncrease,
        CruseBroken, DailyBonusPopup, DiscountPopup, DoubleGame, Error, FimishGameWithJoker, GemDecrase, GemIncrease,
        GeneralPopup, GiftRecieve, IAPSuccess, InfoMessage, JugBroken, LeagueWinner, LevelUp, LoseGame,
        NegativeMessage, NewPlayerJoin, NotEnoughCoin, PopupClose, PositiveMessage, PotBroken, PotLevel1, PotLevel2,
        PotLevel3, ProfileScrollSound, ScreenFadeIn, ScreenFadeOut, ShopScroll, Success, TimerCountDown, UIButton,
        UpgradeCard, UpgradeCue, WearItem, WonGame, WonGameWithPot
    }

    /// <summary>
    /// Toast categories; InfoMessageManager keeps at most one queued message per value.
    /// </summary>
    public enum InfoMessageType
    {
        Welcome, AvatarUploadSuccess, ChangeNickNameError, ChangePrivacySuccess, ClaimErrorMessage, ConnectionError,
        FBFriendsError, InGameWarning, JugCruseBroken, PrivateChatError, SendVipGiftError, VideoLoaded, VideoNotLoaded
    }

    /// <summary>
    /// Style of an info toast.
    /// </summary>
    public enum FeedbackType { Info, Positive, Negative }

    /// <summary>
    /// Local player's turn phase. GameManager writes the MyTurn names and the table panels read
    /// CardDraw and CardThrow, so each pair shares one value.
    /// </summary>
    public enum TurnState
    {
        None = 0,
        NotMyTurn = 1,
        CardDraw = 2,
        CardThrow = 3,
        MyTurnBeforeDeckOrLeft = CardDraw,
        MyTurnAfterDeckOrLeft = CardThrow
    }

    /// <summary>
    /// Table status. The server's "not_started", "inplay" and anything else become 0, 1 and 2; a
    /// table that has not started is the one waiting in the pool, shown as new.
    /// </summary>
    public enum GameStatus
    {
        NotStarted = 0,
        Inplay = 1,
        Ended = 2,
        Inpool = NotStarted,
        New = NotStarted
    }

    /// <summary>
    /// Tile colour, sent to and read from the server as its number. Its name is part of the
    /// Card key ("Red-7"), so members carry no '-'.
    /// </summary>
    public enum CardType { Joker = 0, Black = 1, Blue = 2, Red = 3, Yellow = 4 }

    /// <summary>
    /// Where a dragged tile came from.
    /// </summary>
    public enum CardOrigin { Deck, Middle, Side }

    /// <summary>
    /// Drop target of a dragged tile.
    /// </summary>
    public enum DropZone { Deck, Middle, Side }

    /// <summary>
    /// Role of a side pile.
    /// </summary>
    public enum SideType { None, Throwable, Receivable }

    /// <summary>
    /// Kind of move, mapped from the server's "throw_card", "get_card_deck", "get_card_left" and
    /// "finish".
    /// </summary>
    public enum PlayCommandType { ThrowCard, GetCardDeck, GetCardLeft, GetCardRight, GetDiscardRight, Finish }

    /// <summary>
    /// Whether the local player has a seat at the table.
    /// </summary>
    public enum PlayerTableStatus { Watching, Seated }

    /// <summary>
    /// Game scene layout: the south seat panel or the local rack is shown.
    /// </summary>
    public enum GamePanelState { SouthShown, DeckShown }

    /// <summary>
    /// Rack sort kind of an order button.
    /// </summary>
    public enum OrderType { Serial }

    /// <summary>
    /// Table pot tier, sent to and read from the server as its number and used as an index into
    /// pot sprites. The seven-day rewards name the tiers Common, Rare and Epic. Its name is the
    /// analytics item id of a broken or bought pot.
    /// </summary>
    public enum PotType
    {
        NA = 0,
        L1 = 1,
        L2 = 2,
        L3 = 3,
        Common = L1,
        Rare = L2,
        Epic = L3
    }

    /// <summary>
    /// Jackpot banners.
    /// </summary>
    public enum JackPotType { JUG, CRUSE, BUCKET }

    /// <summary>
    /// Share template for a Facebook wall post. Callers name the templates Won, WonPot and
    /// LeadearboardReward; the name is part of the uploaded image's file name.
    /// </summary>
    public enum FBWallPostType
    {
        GameWon,
        PotWon,
        LeaderboardReward,
        LevelUp,
        Won = GameWon,
        WonPot = PotWon,
        LeadearboardReward = LeaderboardReward
    }

    /// <summary>
    /// Table emotes, in emoji button order; sent and received as the button index.
    /// </summary>
    public enum EmojiType { Congratulate }

    /// <summary>
    /// Private chat emojis, in emoji button order; sent and received as the button index.
    /// </summary>
    public enum PCEmojiType { }

    /// <summary>
    /// Kind of a table chat line. A player's message arrives as UserMessage and is drawn as Normal.
    /// </summary>
    public enum ChatLogType
    {
        Normal = 0,
        UserMessage = Normal,
        SystemMessage,
        Emoji,
        Gift,
        UserJoin,
        UserLeft
    }

    /// <summary>
    /// Private chat message kind, mapped from the server's "emoji" or any other text.
    /// </summary>
    public enum MessageType { Text, Emoji }

    /// <summary>
    /// Private chat panel mode; the list of sessions, or otherwise one conversation.
    /// </summary>
    public enum ChatMode { List }

    /// <summary>
    /// Community sort criterion, stored as the dropdown item index.
    /// </summary>
    public enum CommunityCriteriaSortType { Login, Coin, Level, TotalMatch, Win }

    /// <summary>
    /// Price currency, mapped from the server's "coin", "gem" and "iap". Real-money products are
    /// the IAP ones.
    /// </summary>
    public enum Currency
    {
        None = 0,
        Coin,
        Gem,
        IAP,
        Real = IAP,
        RealMoney = IAP
    }

    /// <summary>
    /// Daily bonus task kind, mapped from the server's "bonus", "time" and "match_count".
    /// </summary>
    public enum DBStateType { Bonus, Time, MatchCount }

    /// <summary>
    /// Item category, mapped from the server's category names. Empty is the zero value of the
    /// "all" entry.
    /// </summary>
    public enum ItemCategory
    {
        Empty = 0, Cue, Card, Food, Drink, Tobacco, Flirt, Luxury, Entertainment, Luck, Pot, Gifts, Set, TalisaMask,
        TalisaSkin
    }

    /// <summary>
    /// Shop category entries compared with item categories.
    /// </summary>
    public static class ShopCategory
    {
        public const ItemCategory Want = ItemCategory.Empty;
    }

    /// <summary>
    /// Shop section and purchase kind, mapped from the server's section names. The first three
    /// are the shop's tab numbers, Pot being the default tab. A gem to coin conversion is a coin
    /// purchase.
    /// </summary>
    public enum SectionType
    {
        Pot = 0,
        Item,
        Vip,
        Gem,
        Coin,
        Campaign,
        Currency = Coin
    }

    /// <summary>
    /// Login method, stored as its number in the saved credentials.
    /// </summary>
    public enum LoginType { NotLoggedIn = 0, Facebook, Guest }

    /// <summary>
    /// Reward kind, mapped from the server's "coin", "gem", "item" and "vip".
    /// </summary>
    public enum PotRewardType { Coin, Gem, Item, VIP }

    /// <summary>
    /// Pot reward preview kind, mapped from the config's "coin", "cue_card" and "gift".
    /// </summary>
    public enum PotRewardContentType { Coin, CueCard, Gift }

    /// <summary>
    /// Settings layout for a normal or a VIP player.
    /// </summary>
    public enum ProfileType { Normal, VIP }

    /// <summary>
    /// Store an in-app purchase went through.
    /// </summary>
    public enum StoreType { IOs, Android, Facebook }

    /// <summary>
    /// Currency of an analytics resource event.
    /// </summary>
    public enum TrackResourceType { Coin, Gem }

    /// <summary>
    /// VIP package period, mapped from the server's "d", "w" and "m".
    /// </summary>
    public enum VIPAmountType { Daily, Weekly, Monthly }
}

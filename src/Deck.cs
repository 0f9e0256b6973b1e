using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Model;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour for a player's tile rack of two rows of cells, TopCells and BottomCells. SetData,
/// SetOrderedHand and UpdateHand place CardPanel instances loaded from Resources into those cells.
/// OrderDouble and OrderSerial read the tiles back out, regroup them as pairs or as runs and sets,
/// and rebuild the rack. A turn timer is filled by UpdateTimer and counted down in Update.
/// </summary>
public class Deck : MonoBehaviour
{
    public GameObject StartGamePanel;
    public Image DeckImage;
    /// <summary>
    /// The 26-slot loops in SetData, ClearData and ClearDeck assume 13 cells per row.
    /// GetEmptyCardHolder indexes BottomCells with TopCells indices, so both rows must be the same
    /// length.
    /// </summary>
    public CardHolderPanel[] TopCells;
    public CardHolderPanel[] BottomCells;

    public GameObject LockPanel;

    /// <summary>
    /// Panel of the tile treated as the drawn one in a 15-tile hand. ThrowToSide animates it away
    /// and clears the field. SetOrderedHand re-points it at the rebuilt panel of the same tile.
    /// ClearData destroys whatever it still holds.
    /// </summary>
    public CardPanel LastCardTaken;


	/// <summary>
	/// Current user turn status
	/// </summary>
	public bool IsMyTurn;

    public GameObject timerPanel;
    public Image timerImage;

    /// <summary>
    /// Turn length read from ConfigManager in Start. Update divides the remaining time by it to get
    /// the fill fraction.
    /// </summary>
    private float totalTime = 0.0f; // Total time in seconds)
    /// <summary>
    /// Seconds left in the current turn. UpdateTimer sets it from the server timestamp and Update
    /// counts it down.
    /// </summary>
    float currentTime = 0.0f;
    bool isTimerActive = false;

    /// <summary>
    /// Last array passed to SetData or UpdateHand; ClearData drops it.
    /// </summary>
    private Card[] hand;
    public bool IsInitialized = false;

    // Callbacks
    private Func<CardPanel, Transform, bool> cardDragged;
    /// <summary>
    /// Stored by SetData and handed to every card and cell created later. SetOrderedHand reuses
    /// them, so SetData must run before any reordering for rebuilt cards to keep drag and drop
    /// behaviour.
    /// </summary>
    private Action<CardPanel, IDropRuleValidator> cardDropped;
    public Action<CardPanel> CardDoubleTapped;

    /// <summary>
    /// Cue id from the profile, used to build the sprite name "item_large_&lt;id&gt;" for the board
    /// image.
    /// </summary>
    public int BoardTheme;
    public int CardTheme;

    public Action StartGameClicked;

    /// <summary>
    /// While set, OrderDouble and OrderSerial return without touching the rack; nothing else reads
    /// it.
    /// </summary>
    private bool isLocked;

    void Start()
    {
        // Reads the theme from the profile, sets the base sprite and caches the turn length that
        // Update needs for its fill ratio.
        BoardTheme = Singleton<ProfileViewModel>.Instance.MyProfile.Cue.Id;
        DeckImage.sprite = Singleton<AssetBundleManager>.Instance.GetSprite("item_large_" + BoardTheme);
        totalTime = Singleton<ConfigManager>.Instance.turnTimeInSec;
    }

    /// <summary>
    /// Uses overrideSprite rather than sprite, so the Start sprite stays underneath. Every occupied
    /// cell in both rows gets the profile's card theme and is redrawn with Show.
    /// </summary>
    public void UpdateUI()
    {
        BoardTheme = Singleton<ProfileViewModel>.Instance.MyProfile.Cue.Id;
        DeckImage.overrideSprite = Singleton<AssetBundleManager>.Instance.GetSprite("item_large_" + BoardTheme);
        for (int i = 0; i < TopCells.Length; i++)
        {
            var cell = TopCells[i];
            if (cell.CardPanel != null)
            {
                cell.CardPanel.CardTheme = Singleton<ProfileViewModel>.Instance.MyProfile.Card.Id;
                cell.CardPanel.Show();
            }
        }
        for (int i = 0; i < BottomCells.Length; i++)
        {
            var cell = BottomCells[i];
            if (cell.CardPanel != null)
            {
                cell.CardPanel.CardTheme = Singleton<ProfileViewModel>.Instance.MyProfile.Card.Id;
                cell.CardPanel.Show();
            }
        }
    }

    public void OnStartClicked()
    {
        // Listeners on StartGameClicked run before the start panel is hidden.
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        StartGameClicked?.Invoke();
        StartGamePanel.gameObject.SetActive(false);
    }

    public void ShowStart()
    {
        StartGamePanel.gameObject.SetActive(true);
    }

    public void HideStart()
    {
        StartGamePanel.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Reuses the stored BoardTheme instead of rereading the profile, so it reflects the last
        // value set by Start or UpdateUI.
        DeckImage.overrideSprite = Singleton<AssetBundleManager>.Instance.GetSprite("item_large_" + BoardTheme);
    }

    // Update is called once per frame
    void Update()
    {

        // Without a timer image there is nothing to drive, so the countdown is skipped entirely.
        if (timerImage == null)
        {
            return;
        }

        if (isTimerActive)
        {


            // Counts down while time remains. For example, totalTime 30 and currentTime 15 give
            // fillAmount 0.5.
            if (currentTime > 0)
            {
                currentTime -= Time.deltaTime;
                 timerImage.fillAmount = currentTime / totalTime;
            }
            else
            {
                // On expiry the timer is turned off and emptied; the next frame's inactive branch
                // then hides the image and panel.
                isTimerActive = false;
                timerImage.fillAmount = 0;
            }
        }
        else
        {
            // Runs every frame while inactive, which keeps the timer hidden after expiry or after
            // UpdateTimer switches it off.
            timerImage.gameObject.SetActive(false);
            timerPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the rack from a dealt hand. A null or empty hand returns before anything is stored,
    /// including the callbacks. Slots 0-12 always read hand[i], so the hand needs at least 13
    /// tiles. Slots 13-25 take hand[i] when it exists and otherwise initialise an empty bottom
    /// cell. For example, 14 tiles fill all 13 top cells plus bottom cell 0.
    /// </summary>
    public void SetData(Card[] h, Action<CardPanel, IDropRuleValidator> cardDropped, Func<CardPanel, Transform, bool> cardDragged, Action<CardPanel> cardDoubleTapped)
    {
        if (h == null || h.Length == 0)
        {
            return;
        }

        this.cardDragged = cardDragged;
        this.cardDropped = cardDropped;
        CardDoubleTapped = cardDoubleTapped;

        IsInitialized = true;
        
        hand = h;

        for (int i = 0; i < 26; i++)
        {
            if (i < 13)
            {
                var card = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<CardPanel>("CardPanel"));
                card.Initialize(hand[i], true, cardDragged, CardDoubleTapped);
                card.transform.SetParent(TopCells[i].transform, false);
                TopCells[i].Initialize(card, this, cardDropped, cardDragged);
            }
            else
            {

                CardPanel card = null;
                // Bottom cells past the end of the hand still get Initialize with a null panel, so
                // every cell is bound to this deck and its callbacks.
                if (i < hand.Length)
                {
                    card = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<CardPanel>("CardPanel"));
                    card.Initialize(hand[i], true, cardDragged, CardDoubleTapped);
                    card.gameObject.transform.SetParent(BottomCells[i - 13].transform, false);
                }

                BottomCells[i - 13].Initialize(card, this, cardDropped, cardDragged);
            }
        }

        // A 15-tile hand holds a drawn tile; the panel for hand[0] in top cell 0 is treated as
        // that tile.
        if (hand.Length == 15)
        {
            LastCardTaken = TopCells[0].CardPanel;
        }



        // The deck is activated only after every cell is filled.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the rack and turn state for a new game.
    /// </summary>
    public void ClearData()
    {
        // First, clear the last card
        if (LastCardTaken != null)
         {
             // The drawn tile's panel is destroyed before the cells are cleared.
             UnityEngine.Object.Destroy(LastCardTaken.gameObject);
         }
        IsMyTurn = false;
        isTimerActive = false;
        hand = null;
        // Clears all 13 top and 13 bottom cells through CardHolderPanel.ClearData.
        for (int i = 0; i < 26; i++)
        {
            if (i < 13)
            {
                TopCells[i].ClearData();
            }
            else
            {
                BottomCells[i - 13].ClearData();
            }
        }
        IsInitialized = false;
    }

    public bool ValidateDeck()
    {
        return false;
        
     
    }

    /// <summary>
    /// Lock and Unlock only gate OrderDouble and OrderSerial; dragging and dropping are not
    /// affected here.
    /// </summary>
    public void Lock()
    {
        isLocked = true;
    }

    public void Unlock()
    {
        isLocked = false;
    }

    /// <summary>
    /// Syncs the turn timer with the game status. NotStarted and Ended hide it, and Inplay shows it
    /// only on this player's turn. Any other status throws ArgumentOutOfRangeException.
    /// </summary>
    public void UpdateTimer(GameViewModel gvm)
    {
        var status = gvm.Status;
        switch (status)
        {
            case OKConstants.GameStatus.NotStarted:
            case OKConstants.GameStatus.Ended:
                isTimerActive = false;
                timerImage.gameObject.SetActive(false);
                timerPanel.SetActive(false);
                break;


            case OKConstants.GameStatus.Inplay:

                if (gvm.IsMyTurn())
                {
                    // Table.UpdatedAt is used as the turn start in epoch seconds.
                    long seconds = gvm.Table.UpdatedAt;
                    var nowDate = DateTime.Now;
                    var start = new DateTime(1970, 1, 1);
                    var now = nowDate - start;
                    // Remaining time is totalTime minus the seconds elapsed since UpdatedAt
                    // shifted by SettingsManager.timestampDelta. For example, totalTime 30,
                    // UpdatedAt plus delta of 1000 and a current epoch time of 1012 give 18. A
                    // negative result makes Update expire the timer on the next frame.
                    currentTime = totalTime - (float)(now.TotalSeconds - ((double)seconds + Singleton<SettingsManager>.Instance.timestampDelta));
                    isTimerActive = true;
                    timerPanel.SetActive(true);
                    timerImage.gameObject.SetActive(true);
                }
                else
                {
                    isTimerActive = false;
                    timerImage.gameObject.SetActive(false);
                    timerPanel.SetActive(false);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException("gameStatus", status, null);
        }
        
    }

    /// <summary>
    /// LastCardTaken must be set before this is called. The panel is handed to MoveToSide for its
    /// animation and then forgotten, so a later ClearData does not destroy the panel that was
    /// thrown.
    /// </summary>
    public void ThrowToSide(SidePanel side, Action OnAnimComplete = null)
    {
        LastCardTaken.MoveToSide(side, OnAnimComplete);
        LastCardTaken = null;
    }

    /// <summary>
    /// Checks the rows interleaved (top 0, bottom 0, top 1, bottom 1, and so on), so new tiles
    /// alternate between rows. Returns null when every cell is occupied.
    /// </summary>
    public CardHolderPanel GetEmptyCardHolder()
    {
        for (int i = 0; i < TopCells.Length; i++)
        {
            if (TopCells[i].CardPanel == null)
            {
                return TopCells[i];
            }
            if (BottomCells[i].CardPanel == null)
            {
                return BottomCells[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Uses Card.Equals and returns the first match, searching the top row left to right before the
    /// bottom row. Returns null if the tile is not on the rack.
    /// </summary>
    public CardPanel FindCard(Card card)
    {
        for (int i = 0; i < TopCells.Length; i++)
        {
            if (TopCells[i].CardPanel != null)
            {
                Card c = TopCells[i].CardPanel.GetCard();
                 if (c.Equals(card) )
                 {
                    return TopCells[i].CardPanel;
                 }
            }
        }
        for (int i = 0; i < BottomCells.Length; i++)
        {
            if (BottomCells[i].CardPanel != null)
            {
                Card c = BottomCells[i].CardPanel.GetCard();
                if (c.Equals(card ) )
                {
                    return BottomCells[i].CardPanel;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Splits the rack into runs of adjacent occupied cells, treating thrownCard's cell as a gap.
    /// The end of each row also closes a group, so no group spans both rows. For example, top cells
    /// A, B, empty, C and the rest empty give [[A, B], [C]].
    /// </summary>
    public Card[][] GetHandPairs(CardPanel thrownCard)
    {
        List<Card[]> pairs = new List<Card[]>();
        List<Card> currPair = new List<Card>();
        for (int i = 0; i < TopCells.Length; i++)
        {
            if (TopCells[i].CardPanel != null && TopCells[i].CardPanel != thrownCard)
            {
                currPair.Add(TopCells[i].CardPanel.GetCard());
            }
            else if (currPair.Count > 0)
            {
                pairs.Add(currPair.ToArray());
                currPair = new List<Card>();
            }
            // Flushes a group that reaches the last cell of the row, since no following gap would
            // close it.
            if (i == TopCells.Length - 1 && currPair.Count > 0)
            {
                pairs.Add(currPair.ToArray());
                currPair = new List<Card>();
            }

        }
        for (int i = 0; i < BottomCells.Length; i++)
        {
            if (BottomCells[i].CardPanel != null && BottomCells[i].CardPanel != thrownCard)
            {
                currPair.Add(BottomCells[i].CardPanel.GetCard());
            }
            else if (currPair.Count > 0)
            {
                pairs.Add(currPair.ToArray());
                currPair = new List<Card>();
            }
            if (i == BottomCells.Length - 1 && currPair.Count > 0)
            {
                pairs.Add(currPair.ToArray());
                currPair = new List<Card>();
            }
        }
        return pairs.ToArray();
    }

    /// <summary>
    /// Runs SetData on the built-in 14-tile hand with no callbacks, so the created cards have no
    /// drag, drop or double-tap handlers.
    /// </summary>
    public void CreateMockHand()
    {
        var hand = MockHandData();
        SetData(hand.ToArray(), null, null, null);
    }

    /// <summary>
    /// Regroups the rack into pairs of identical tiles. sign is the indicator tile, and null or a
    /// locked deck leaves the rack unchanged.
    /// </summary>
    public void OrderDouble(Card sign)
    {
        if (isLocked) return;
        if (sign == null) return;

        // Tiles are collected top row then bottom row, and Index is set to their position in that
        // order, skipping empty cells.
        List<Card> all = new List<Card>();

        int index = 0;
        for (int i = 0; i < TopCells.Length; i++)
        {
            CardHolderPanel cell = TopCells[i];
            if (cell.CardPanel != null)
            {
                var c = cell.CardPanel.GetCard();
                c.Index = index;
                ++index;
               
                all.Add(c);

            }
        }
        for (int i = 0; i < BottomCells.Length; i++)
        {
            var cell = BottomCells[i];
            if (cell.CardPanel != null)
            {
                var c = cell.CardPanel.GetCard();
                c.Index = index;
                ++index;
                all.Add(c);
            }
        }

        // Revise jokers
        var allRevised = all.Select(c =>
        {
            // A joker stands in for the tile one above the indicator in its colour, with 13
            // wrapping to 1. For example, indicator Red 13 makes a joker Red 1. WasJoker lets
            // SetOrderedHand show it as a joker again.
            if (c.CardType == OKConstants.CardType.Joker)
            {
                return new Card()
                    { CardType = sign.CardType, CardValue = sign.CardValue == 13 ? 1 : sign.CardValue + 1, WasJoker = true };
            }
            return c;
        }).ToList();

        // Pairs
        var cardDict = new Dictionary<string, List<Card>>();
        for (int i = 0; i < allRevised.Count; i++)
        {
            Card card = allRevised[i];
            // Identical tiles share a Key, so each list holds every copy of one tile.
            if (cardDict.ContainsKey(card.Key()))
            {
                cardDict[card.Key()].Add(card);
            }
            else
            {
                cardDict.Add(card.Key(), new List<Card>() { card });
            }
        }


        // Lets find pairs
        var serialForPair = new List<List<Card>>();
        foreach (var pair in cardDict)
        {
            // Each key with two or more copies yields one pair built from clones of its first two
            // entries. Copies beyond two stay in the dictionary and end up among the leftovers.
            if (pair.Value.Count >= 2)
            {
                var serialList = new List<Card>();
                foreach (var ca in pair.Value)
                {
                    if (serialList.Count < 2)
                    {
                        serialList.Add(ca.Clone());
                    }
                }

                LogCards(serialList, "PAIR");
                serialForPair.Add(serialList);
            }
        }

        // Pairs are laid out first. SetOrderedHand removes their tiles from cardDict and places
        // what remains after them.
        SetOrderedHand(serialForPair, cardDict);


    }

    /// <summary>
    /// Regroups the rack into runs (same colour, consecutive values) and sets (same value,
    /// different colours). It then picks the combination of non-overlapping groups that covers the
    /// most tiles and rebuilds the rack around it. A null sign or a locked deck leaves the rack
    /// unchanged.
    /// </summary>
    public void OrderSerial(Card sign)
    {
        if (isLocked) return;
        if (sign == null) return;

        var cardList = new List<Card>();

        int index = 0;

        for (int i = 0; i < TopCells.Length; i++)
        {
            var cell = TopCells[i];
            if (cell.CardPanel != null)
            {
                var c = cell.CardPanel.GetCard();
                c.Index = index;
                ++index;
                cardList.Add(c);
                
            }
        }

        for (int i = 0; i < BottomCells.Length; i++)
        {
            var cell = BottomCells[i];
            if (cell.CardPanel != null)
            {
                var c = cell.CardPanel.GetCard();
                c.Index = index;
                ++index;
                cardList.Add(c);
            }
        }

        // Revise jokers
        var cards = cardList.Select(c =>
        {
            // The same joker substitution as OrderDouble: the indicator's colour and value plus
            // one, with 13 wrapping to 1.
            if (c.CardType == OKConstants.CardType.Joker)
            {
                return new Card()
                    { CardType = sign.CardType, CardValue = sign.CardValue == 13 ? 1 : sign.CardValue + 1, WasJoker = true };
            }
            return c;
        }).ToList();

        // Debug
        LogCards(cards, "HAND");
        

        var cardDict = new Dictionary<string, List<Card>>();
        var cardIndexDict = new Dictionary<int, Card>();
        for (int i = 0; i < cards.Count; i++)
        {
            Card card = cards[i];
            // Index continues counting from where the collection loops stopped, so here it no
            // longer matches rack positions.
            card.Index = index;
            if (cardDict.ContainsKey(card.Key()))
            {
                cardDict[card.Key()].Add(card);
            }
            else
            {
                cardDict.Add(card.Key(), new List<Card>() { card });
            }
            cardIndexDict[index] = card;
            index++;
        }
       



        // Lets find serial
        var groups = cards.GroupBy(c => c.CardType);
        var serialList = new List<List<Card>>();
        foreach (var group in groups)
        {
            // A colour with fewer than three tiles cannot form a run.
            if (group.Count() < 3)
            {
                continue;
            }

            var ordered = group.OrderBy(c => c.CardValue).ToList();
            LogCards(ordered, group.Key.ToString());

            // Each still-unused tile in ascending order starts a run, which is extended while the
            // next value has an unused copy. GetUnusedCard does not mark tiles, so marks are
            // applied only once a run is kept.
            for (int i = 0; i < ordered.Count; i++)
            {
                var current = ordered[i];
                if (!IsCardAvailable(current, cardDict))
                {
                    continue;
                }

                var c = current;
                var next = new Card { CardValue = current.CardValue == 13 ? 1 : current.CardValue + 1, CardType = current.CardType };

                var serial = new List<Card>() {c};

                

                while (IsCardAvailable(next, cardDict))
                {
                    serial.Add(GetUnusedCard(next, cardDict));

                    // The run may wrap once from 13 to 1 and must stop there. For example, Red 11,
                    // 12, 13 and 1 give the run 11-12-13-1.
                    if (c.CardValue == 13 && next.CardValue == 1) break;
                    

                    c = next;
                    next = new Card { CardValue = c.CardValue == 13 ? 1 : c.CardValue + 1, CardType = c.CardType };
                }


                // Runs of three or more are kept as candidates and their tiles marked used.
                // Shorter attempts call FreeCard for each member instead.
                if (serial.Count >= 3)
                {
                    LogCards(serial, "PAIR");
                    serialList.Add(serial);
                    foreach (var serialCard in serial)
                    {
                        UseCard(serialCard, cardDict);
                    }
                }
                else
                {
                    foreach (var serialCard in serial)
                    {
                        FreeCard(serialCard, cardDict);
                    }
                }
            }
        }

        // All marks are cleared so the set search sees every tile again. Runs and sets are
        // candidates that may share tiles, and the overlap is resolved later by FindBestPairs.
        FreeAllCards(cardDict);

        // Lets find pairs
        var pairsGroup = cards.GroupBy(c => c.CardValue);
        var types = new List<OKConstants.CardType>() { OKConstants.CardType.Black, OKConstants.CardType.Blue, OKConstants.CardType.Red, OKConstants.CardType.Yellow };
        foreach (var group in pairsGroup)
        {
            // A value held by fewer than three tiles, duplicates included, cannot form a set.
            if (group.Count() < 3)
            {
                continue;
            }

            var ordered = group.OrderBy(c => c.CardType).ToList();
            LogCards(ordered, group.Key.ToString());
            for (int i = 0; i < ordered.Count; i++)
            {
                var current = ordered[i];
                if (!IsCardAvailable(current, cardDict))
                {
                    continue;
                }

                var c = current;
                var typeIndex = types.IndexOf(c.CardType);
                // A set needs at least three different colours from the four in types, so only the
                // first two colours can start one. Starting from the third would leave at most
                // two.
                if (typeIndex > 1) continue;
                ++typeIndex;

                var pairPair = new List<Card>() { c };

                // Walks the later colours in types order and adds each one that has an unused tile
                // of this value.
                while (typeIndex < types.Count)
                {
                    var next = new Card { CardValue = c.CardValue, CardType = types[typeIndex] };

                    if (IsCardAvailable(next, cardDict))
                    {
                        pairPair.Add(GetUnusedCard(next,cardDict));
                        c = next;
                    }

                    typeIndex++;
                }

                // Sets of three or four colours join serialList next to the runs. Shorter attempts
                // call FreeCard for their members.
                if (pairPair.Count >= 3)
                {
                    LogCards(pairPair, "PAIR");
                    serialList.Add(pairPair);
                    foreach (var pairCard in pairPair)
                    {
                        UseCard(pairCard, cardDict);
                    }
                }
                else
                {
                    foreach (var pairCard in pairPair)
                    {
                        FreeCard(pairCard, cardDict);
                    }
                }
            }
        }

        for (int i = 0; i < serialList.Count; i++)
        {
            LogCards(serialList[i], i.ToString());
        }

        // Marks are cleared again, since FindBestPairs checks availability against this
        // dictionary.
        FreeAllCards(cardDict);

        Dictionary<string, List<List<Card>>> pathDict = new Dictionary<string, List<List<Card>>>();

        // Fills pathDict with every combination explored, keyed by the candidate indices visited,
        // such as "0-2".
        FindBestPairs(serialList, 0, string.Empty, cardDict, new List<List<Card>>(), pathDict);

        // We got our data,
        // Loop through all groups and see which one has the highest count
        var mostPair = string.Empty;
        var mostCount = 0;
        // Picks the path whose groups hold the most tiles. The comparison is strict, so ties keep
        // the first path enumerated. With no candidates the only key is the empty path, which maps
        // to an empty list.
        foreach (var pair in pathDict)
        {
            var cardCount = pair.Value.Aggregate(0, (total, p) => total += p.Count);
            if (cardCount > mostCount)
            {
                mostCount = cardCount;
                mostPair = pair.Key;
            }
        }

        // Okay, now we know which order we should set cards rightly
        SetOrderedHand(pathDict[mostPair], cardDict);
        
        FreeAllCards(cardDict);

    }

    /// <summary>
    /// Clears all 26 cells without touching LastCardTaken, the timer or IsInitialized.
    /// </summary>
    private void ClearDeck()
    {
        for (int i = 0; i < 26; i++)
        {
            if (i < 13)
            {
                TopCells[i].ClearData();
            }
            else
            {
                BottomCells[i - 13].ClearData();
            }
        }
    }


    /// <summary>
    /// Rebuilds the rack from the chosen groups, then places every tile still left in cardDict.
    /// Each placed group tile is removed from cardDict, so the leftover pass does not repeat it.
    /// </summary>
    public void SetOrderedHand(List<List<Card>> pairs, Dictionary<string, List<Card>> cardDict)
    {
        // The drawn tile's Card is read before ClearDeck empties the cells, so its new panel can
        // be found again.
        Card lastCard = LastCardTaken != null ? LastCardTaken.GetCard() : null;

        ClearDeck();
        CardHolderPanel[] cells = TopCells;
        // Organize top cells
        int pivotIndex = 0;
        foreach (var pair in pairs)
        {
            // Groups are laid left to right with one empty cell after each. A group that would
            // reach cell 13 or beyond jumps to the start of the bottom row. For example, groups of
            // 4, 4 and 3 go to top 0-3, top 5-8 and bottom 0-2, because 10 + 3 is not below 13.
            if (pivotIndex + pair.Count < 13)
            {
                cells = TopCells;
            }
            else if (pivotIndex >= 13)
            {
                cells = BottomCells;
            }
            else if (pivotIndex < 13 && pivotIndex + pair.Count >= 13)
            {
                pivotIndex = 13;
                cells = BottomCells;
            }

            foreach (var c in pair)
            {
                var card = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<CardPanel>("CardPanel"));
                if (c.WasJoker)
                {
                    card.Initialize(new Card() { CardType = OKConstants.CardType.Joker, CardValue = 0 }, true, cardDragged, CardDoubleTapped);
                }
                else
                {
                    card.Initialize(c, true, cardDragged, CardDoubleTapped);
                }
                card.SetReversed(c.IsReversed);
                card.transform.SetParent(cells[pivotIndex % 13].transform, false);
                cells[pivotIndex % 13].Initialize(card, this, cardDropped, cardDragged);
                pivotIndex++;
                // Takes the placed tile out of cardDict, so only ungrouped tiles are left for the
                // loop below.
                RemoveCard(c, cardDict);

                if (IsLastCard(c, lastCard))
                {
                    LastCardTaken = card;
                }

            }
            // Leaves one empty cell between consecutive groups.
            pivotIndex++;
        }

        // Lets organize the others
        var remainingCards = new List<Card>();
        foreach (var pair in cardDict)
        {
            foreach (var card in pair.Value)
            {
                remainingCards.Add(card);
            }
        }

        // Leftover tiles are sorted by value, then by colour.
        remainingCards = remainingCards.OrderBy(c => c.CardValue).ThenBy(c => c.CardType).ToList();
        // When 13 or fewer tiles remain, they are right-aligned in the bottom row. For example, 5
        // leftovers go to bottom cells 8-12.
        var missingIndex = 13 - remainingCards.Count;
        
       

        

    
        // Walk the bottom cells if empty
        if (missingIndex >= 0)
        {
            cells = BottomCells;
            foreach (var c in remainingCards)
            {
                var card = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<CardPanel>("CardPanel"));
                if (c.WasJoker)
                {
                    card.Initialize(new Card() { CardType = OKConstants.CardType.Joker, CardValue = 0 }, true,
                        cardDragged, CardDoubleTapped);
                }
                else
                {
                    card.Initialize(c, true, cardDragged, CardDoubleTapped);
                }

                card.SetReversed(c.IsReversed);

                card.transform.SetParent(cells[missingIndex].transform, false);
                cells[missingIndex].Initialize(card, this, cardDropped, cardDragged);
                missingIndex++;

                if (IsLastCard(c, lastCard))
                {
                    LastCardTaken = card;
                }
            }
        }
        else
        {
            // More than 13 leftovers are laid from top cell 0 onward, continuing into the bottom
            // row from index 13.
            cells = TopCells;
            missingIndex = 0;
            foreach (var c in remainingCards)
            {
                if (missingIndex < 13)
                {
                    cells = TopCells;
                }
                else
                {
                    cells = BottomCells;
                }

                var card = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<CardPanel>("CardPanel"));
                if (c.WasJoker)
                {
                    card.Initialize(new Card() { CardType = OKConstants.CardType.Joker, CardValue = 0 }, true,
                        cardDragged, CardDoubleTapped);
                }
                else
                {
                    card.Initialize(c, true, cardDragged, CardDoubleTapped);
                }
                card.SetReversed(c.IsReversed);
                card.transform.SetParent(cells[missingIndex % 13].transform, false);
                cells[missingIndex % 13].Initialize(card, this, cardDropped, cardDragged);
                missingIndex++;

                if (IsLastCard(c, lastCard))
                {
                    LastCardTaken = card;
                }
            }
        }
    }


    /// <summary>
    /// A normal tile matches the drawn tile by Equals, and a substituted joker matches when the
    /// drawn tile was a joker. If several tiles match, the last one placed becomes LastCardTaken.
    /// </summary>
    private bool IsLastCard(Card c, Card lastCard)
    {
        return lastCard != null && (!c.WasJoker && c.Equals(lastCard) ||
                                    c.WasJoker && lastCard.CardType == OKConstants.CardType.Joker);
    }

    public void LogCards(List<Card> cards, string header)
    {
    }

    /// <summary>
    /// Explores combinations of candidate groups recursively. Each level tries every remaining
    /// index i and takes group i only if all its tiles are still unused, marking them in a fresh
    /// copy of the dictionary for the deeper calls. Every recorded path ends at the last index and
    /// lists the indices visited, whether or not each group fit. For example, with candidates 0 =
    /// R9-R10-R11, 1 = R10-R11-R12 and 2 = a set of 5s, and only one R10 and one R11, path "0-1-2"
    /// keeps groups 0 and 2.
    /// </summary>
    public void FindBestPairs(List<List<Card>> pairs, int currentIndex, string currentPath, Dictionary<string, List<Card>> cardDict, List<List<Card>> includedPairs, Dictionary<string, List<List<Card>>> pathDict)
    {
         
        if (currentIndex == pairs.Count)
        {
            // At a leaf the included groups are copied, so later branches editing their own lists
            // leave the stored path unchanged.
            var copiedList = CloneIncludedPairs(includedPairs);
            pathDict.Add(currentPath, copiedList);
            foreach (var p in copiedList)
            {
                LogCards(p, currentPath);
            }
            return;
        }
         
        for (var i = currentIndex; i < pairs.Count; i++)
        {
            var currentPairsPath = CloneIncludedPairs(includedPairs);
            
            var currentDict = CloneCardDict(cardDict);
            var currentPair = pairs[i];

            // Availability is checked against the incoming dictionary, which holds the same marks
            // as currentDict before any are applied.
            var affirm = currentPair.All(c => IsCardAvailable(c, cardDict));
            if (affirm)
            {
                for (int j = 0; j < currentPair.Count; j++)
                {
                    // Each member of the shared candidate list is replaced by the clone UseCard
                    // returns, while the matching entry in currentDict is marked used.
                    currentPair[j] = UseCard(currentPair[j], currentDict);
                }
                currentPairsPath.Add(currentPair);
            }
            
            
            FindBestPairs(pairs, i + 1, currentPath == string.Empty ? i.ToString() : currentPath + "-" + i.ToString(), currentDict, currentPairsPath, pathDict);
        }

    }


    /// <summary>
    /// Builds a 14-tile hand with two jokers, sets of 5s, and Red and Black runs.
    /// </summary>
    public List<Card> MockHandData()
    {
        var cards = new List<Card>()
        {
            new Card() { CardType = OKConstants.CardType.Joker, CardValue = 0},
            new Card() { CardType = OKConstants.CardType.Blue, CardValue = 5},
            new Card() { CardType = OKConstants.CardType.Yellow, CardValue = 5},
            new Card() { CardType = OKConstants.CardType.Red, CardValue = 5},
            new Card() { CardType = OKConstants.CardType.Red, CardValue = 9},
            new Card() { CardType = OKConstants.CardType.Red, CardValue = 10},
            new Card() { CardType = OKConstants.CardType.Red, CardValue = 11},
            new Card() { CardType = OKConstants.CardType.Red, CardValue = 12},
            new Card() { CardType = OKConstants.CardType.Black, CardValue = 8},
            new Card() { CardType = OKConstants.CardType.Black, CardValue = 9},
            new Card() { CardType = OKConstants.CardType.Black, CardValue = 10},
            new Card() { CardType = OKConstants.CardType.Blue, CardValue = 6},
            new Card() { CardType = OKConstants.CardType.Joker, CardValue = 0},
            new Card() { CardType = OKConstants.CardType.Blue, CardValue = 4},
        };

        var cardCounts = new Dictionary<string, int>();


        // Tops the list up to 14 with random tiles, accepting each colour-value combination at
        // most twice. Integer Random.Range excludes its upper bound, so colours 1-4 and values
        // 1-12 are drawn.
        while (cards.Count < 14)
        {

            var type = UnityEngine.Random.Range(1, 5);
            var value = UnityEngine.Random.Range(1, 13);
            var key = type + "-" + value;
            if (cardCounts.ContainsKey(key))
            {
                cardCounts[key]++;
            }
            else
            {
                cardCounts.Add(key, 1);
            }
            if (cardCounts[key] <= 2)
            {
                cards.Add(new Card() { CardType = (OKConstants.CardType)type, CardValue = value});
            }
        }

        return cards;
        
    }

    /// <summary>
    /// Returns four fixed groups: two four-tile runs and two three-tile runs.
    /// </summary>
    public Card[][] MockHandPairs()
    {
        Card[][] cards = new Card[][]
        {
            new Card[]
            {
                new Card() {CardType = OKConstants.CardType.Yellow, CardValue = 5},
                new Card() {CardType = OKConstants.CardType.Yellow, CardValue = 6},
                new Card() {CardType = OKConstants.CardType.Yellow, CardValue = 7},
                new Card() {CardType = OKConstants.CardType.Yellow, CardValue = 8},
            },
            new Card[]
            {
                new Card() {CardType = OKConstants.CardType.Red, CardValue = 9},
                new Card() {CardType = OKConstants.CardType.Red, CardValue = 10},
                new Card() {CardType = OKConstants.CardType.Red, CardValue = 11},
                new Card() {CardType = OKConstants.CardType.Red, CardValue = 12},
            },
            new Card[]
            {
                new Card() {CardType = OKConstants.CardType.Black, CardValue = 8},
                new Card() {CardType = OKConstants.CardType.Black, CardValue = 9},
                new Card() {CardType = OKConstants.CardType.Black, CardValue = 10},
            },
            new Card[]
            {
                new Card() {CardType = OKConstants.CardType.Black, CardValue = 1},
                new Card() {CardType = OKConstants.CardType.Black, CardValue = 2},
                new Card() {CardType = OKConstants.CardType.Black, CardValue = 3},
            }
        };
        return cards;
    }


    /// <summary>
    /// True when the tile's key exists and at least one copy is not marked used; an absent key
    /// gives false.
    /// </summary>
    public bool IsCardAvailable(Card card, Dictionary<string, List<Card>> cardDict)
    {
        if (cardDict.ContainsKey(card.Key()))
        {
            var allCards = cardDict[card.Key()];
            return allCards.Any(c => !c.IsUsed);
        }
        return false;
    }

    /// <summary>
    /// Returns the first unused copy itself without marking it, or null if the key is absent.
    /// Callers check IsCardAvailable first, since First throws when every copy is used.
    /// </summary>
    public Card GetUnusedCard(Card card, Dictionary<string, List<Card>> cardDict)
    {
        if (cardDict.ContainsKey(card.Key()))
        {
            var allCards = cardDict[card.Key()];
            return allCards.First(c => !c.IsUsed);
        }
        return null;
    }

    /// <summary>
    /// Marks the first unused copy as used and returns a clone of it with IsUsed cleared. Returns
    /// null when all copies are already used. The key must exist, or the dictionary indexer throws.
    /// </summary>
    public Card UseCard(Card card, Dictionary<string, List<Card>> cardDict)
    {
        var allCards = cardDict[card.Key()];
        Card clone = null;
        for (int i = 0; i < allCards.Count; i++)
        {
           
            var ca = allCards[i];
            if (ca.IsUsed) continue;
            allCards[i].IsUsed = true;
            clone = allCards[i].Clone();
            clone.IsUsed = false;
            break;
        }

        return clone;
    }

    /// <summary>
    /// A key with one copy is removed outright, whatever that copy holds. Otherwise the last copy
    /// matching colour, value, WasJoker and IsReversed is removed. At least one copy must match,
    /// since RemoveAt(-1) throws.
    /// </summary>
    public void RemoveCard(Card card, Dictionary<string, List<Card>> cardDict)
    {
        var allCards = cardDict[card.Key()];
        if (allCards.Count == 1)
        {
            cardDict.Remove(card.Key());
        }
        else
        {
            int index = -1;
            for (int i = 0; i < allCards.Count; i++)
            {
                var ca = allCards[i];
                if (ca.CardType == card.CardType && ca.CardValue == card.CardValue && ca.WasJoker == card.WasJoker && ca.IsReversed == card.IsReversed)
                {
                    index = i;
                }
            }
            allCards.RemoveAt(index);
        }

    }

    /// <summary>
    /// Clears the used mark on the first used copy of the key, not necessarily the copy that was
    /// marked for this tile.
    /// </summary>
    public void FreeCard(Card card, Dictionary<string, List<Card>> cardDict)
    {
        var allCards = cardDict[card.Key()];
        for (int i = 0; i < allCards.Count; i++)
        {
            var ca = allCards[i];
            if (ca.IsUsed)
            {
                allCards[i].IsUsed = false;
                break;
            }
        }

    }

    /// <summary>
    /// Compares the part of each key before the first '-' with the enum name and clears the marks
    /// of every copy under matching keys.
    /// </summary>
    public void FreeCardsForType(OKConstants.CardType type, Dictionary<string, List<Card>> cardDict)
    {
        foreach (var keypair in cardDict)
        {
            if (keypair.Key.Split('-')[0] == type.ToString())
            {
                for (int i = 0; i < keypair.Value.Count; i++)
                {
                    keypair.Value[i].IsUsed = false;
                }
            }
        }
    }

    /// <summary>
    /// Clears marks on keys whose second '-' separated part equals the value written in decimal.
    /// </summary>
    public void FreeCardsForValue(int value, Dictionary<string, List<Card>> cardDict)
    {
        foreach (var keypair in cardDict)
        {
            if (keypair.Key.Split('-')[1] == value.ToString())
            {
                for (int i = 0; i < keypair.Value.Count; i++)
                {
                    keypair.Value[i].IsUsed = false;
                }
            }
        }
    }

    /// <summary>
    /// Clears the used mark on every copy in the dictionary, so a new search starts with all tiles
    /// available.
    /// </summary>
    public void FreeAllCards(Dictionary<string, List<Card>> cardDict)
    {
        foreach (var keypair in cardDict)
        {
            for (int i = 0; i < keypair.Value.Count; i++)
            {
                keypair.Value[i].IsUsed = false;
            }
        }
    }

    /// <summary>
    /// Builds new lists with each entry passed through Card.Clone. Adding or removing entries in
    /// the copy leaves the original lists unchanged, which lets FindBestPairs branches mark tiles
    /// independently.
    /// </summary>
    public Dictionary<string, List<Card>> CloneCardDict(Dictionary<string, List<Card>> cardDict)
    {
        var newDict = new Dictionary<string, List<Card>>();
        foreach (var keypair in cardDict)
        {
            for (int i = 0; i < keypair.Value.Count; i++)
            {
                var card = keypair.Value[i];
                if (i == 0)
                {
                    newDict.Add(keypair.Key, new List<Card>() {card.Clone()});
                }
                else
                {
                    newDict[keypair.Key].Add(card.Clone());
                }
            }
        }
        return newDict;
    }

    /// <summary>
    /// Copies each group into a new list of Card.Clone results, so the caller can add groups
    /// without changing the source.
    /// </summary>
    public List<List<Card>> CloneIncludedPairs(List<List<Card>> pairs)
    {
        var clonedPairs = new List<List<Card>>();
        foreach (var pair in pairs)
        {
            var clonedPair = new List<Card>();
            foreach (var c in pair)
            {
                clonedPair.Add(c.Clone());
            }
            clonedPairs.Add(clonedPair);
        }
        return clonedPairs;
    }



    public void LogDict(Dictionary<string, List<Card>> cardDict)
    {
        foreach (var pair in cardDict)
        {
        }
    }

    /// <summary>
    /// True if any tile of the group has no unused copy left, meaning the group cannot be formed
    /// alongside what is already marked.
    /// </summary>
    private bool DoesBreakPair(List<Card> pair, Dictionary<string, List<Card>> cardDict)
    {
        return pair.Any(c => !IsCardAvailable(c, cardDict));
    }


    /// <summary>
    /// Reconciles the rack with a new hand h while keeping tiles that remain where they are. Index
    /// here is the cell position: 0-12 for the top row and 13-25 for the bottom row.
    /// </summary>
    public void UpdateHand(Card[] h)
    {
        LastCardTaken = null;
        List<Card> currentCards = new List<Card>();
        List<Card> newCards = new List<Card>(h);

        for (int i = 0; i < TopCells.Length; i++)
        {
            if (TopCells[i].CardPanel != null)
            {
                var c = TopCells[i].CardPanel.GetCard();
                c.Index = i;
                currentCards.Add(c);
            }
        }
        for (int i = 0; i < BottomCells.Length; i++)
        {
            if (BottomCells[i].CardPanel != null)
            {
                var c = BottomCells[i].CardPanel.GetCard();
                c.Index = i+13;
                currentCards.Add(c);
            }
        }

        // List.Contains and Remove use Equals and drop one copy at a time, so two identical tiles
        // in h match two identical tiles on the rack.
        for (int i = 0; i < h.Length; i++)
        {
            if (currentCards.Contains(h[i]))
            {
                currentCards.Remove(h[i]);
                newCards.Remove(h[i]);
            }
        }

        // Tiles left in currentCards are no longer in the hand, so their panels are destroyed and
        // their cells emptied.
        for (int i = 0; i < currentCards.Count; i++)
        {
            var c = currentCards[i];
            if (c.Index < 13)
            {
                var cp = TopCells[c.Index].CardPanel;
                UnityEngine.Object.Destroy(cp.gameObject);
                TopCells[c.Index].CardPanel = null;
            }
            else
            {
                var cp = BottomCells[c.Index - 13].CardPanel;
                UnityEngine.Object.Destroy(cp.gameObject);
                BottomCells[c.Index - 13].CardPanel = null;
            }
        }

        // Tiles left in newCards are added to the first empty holder in interleaved order, so the
        // rack needs a free cell for each one.
        for (int i = 0; i < newCards.Count; i++)
        {
            Card nc = newCards[i];
            var emptyPanel = GetEmptyCardHolder();
            var cardPanel = emptyPanel.AddCard(nc);
            // In a 15-tile hand, the tile new to the rack is the drawn one.
            if (h.Length == 15)
            {
                LastCardTaken = cardPanel;
            }
        }

        // In a 15-tile hand with no new tile, the first occupied top cell is taken as the drawn tile.
        if (h.Length == 15 && LastCardTaken == null)
        {
            for (int i = 0; i < TopCells.Length; i++)
            {
                if (TopCells[i].CardPanel != null)
                {
                    LastCardTaken = TopCells[i].CardPanel;
                    break;
                }
            }
        }

        // The stored hand is replaced only after the rack matches it.
        hand = h;

    }

    /// <summary>
    /// Returns occupied panels in rack order: the top row left to right, then the bottom row.
    /// </summary>
    public List<CardPanel> GetHand()
    {
        List<CardPanel> cards = new List<CardPanel>();

        for (int i = 0; i < TopCells.Length; i++)
        {
            if (TopCells[i].CardPanel != null)
            {
                var card = TopCells[i].CardPanel;
                cards.Add(card);
            }
        }
        for (int i = 0; i < BottomCells.Length; i++)
        {
            if (BottomCells[i].CardPanel != null)
            {
                var card = BottomCells[i].CardPanel;
                cards.Add(card);
            }
        }

        return cards;
    }
}

/*
 * Draws one card tile on a Unity canvas, animates it toward other panels, and handles drag, double
 * tap and a hold-to-charge throw power. Every Move method stores a one-shot OnMoveComplete
 * callback and then calls MoveToPosition, which reparents the tile to the root Canvas. Update then
 * interpolates the position and fires the callback on arrival. A drag starts only if OnCardDragged
 * allows it, and it scales the tile up to 1.25 and back to 1 on release. Initialize or ClearData
 * sets the card that Show draws.
 */
using Assets.Scripts.BaseObjects;
using Assets.Scripts.Model;
using EvleTra;
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardPanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    public Image CardImage;
    private Card card;
    private bool shouldScaleUp = false;
    private bool shouldScaleDown = false;
    public bool IsMoving;
    private bool isFlipping = false;
    float timeStartedMoving = 0;
    /// <summary>
    /// One-shot hook that Update runs when a move reaches its target; each Move method replaces it,
    /// and its lambda sets it back to null.
    /// </summary>
    public Action OnMoveComplete;
    /// <summary>
    /// Only ever set to true here, so MoveToOrigin and MoveToDeck ignore a tile already heading to
    /// a side panel.
    /// </summary>
    public bool isMovingToSide;
    private float pressTime;

    public Func<CardPanel, Transform, bool> OnCardDragged;

    public bool IsDraggable = false;
    public bool IsReversed = false;
    private Sprite reverseCard;
    private Sprite frontCard;
    public bool IsDragged;
    public bool BeganDrag;
    public int CardTheme;
    private int clickCount;
    private float firstClickStart;
    public Action<CardPanel> OnDoubleTap;
    public GameObject PowerUpImage;
    private bool isHolded;

    public GameObject CurrentPowerUpObj;
    private Stopwatch PowerUpTimer;
    public float ThrowPower;

    float scaleFactor = 0.05f;
    /// <summary>
    /// A move lasts 1/speed seconds, so 0.2 s at the default 5. The Move methods overwrite speed
    /// and none restore it, so MoveToOrigin uses whichever speed was set last.
    /// </summary>
    float speed = 5;

    Vector3 target = Vector2.zero;
    Vector3 origin = Vector2.zero;
    private void Awake()
    {

    }

    void Start()
    {
        PowerUpTimer = new Stopwatch();
        Show();
    }

    public void Initialize(Card card, bool isDraggable = false, Func<CardPanel, Transform, bool> cardDragged = null, Action<CardPanel> cardDoubleTapped = null, bool isReversed = false, int back = -1)
    {
        // A back of -1 means the theme id of the local profile's card is used.
        CardTheme = (back == -1) ? Singleton<ProfileViewModel>.Instance.MyProfile.Card.Id : back;
        IsDraggable = isDraggable;
        this.card = card;
        OnCardDragged = cardDragged;
        OnDoubleTap = cardDoubleTapped;
        IsReversed = isReversed;

        Show();
    }

    public void ClearData()
    {
        card = null;
        Show();
    }

    public void Show()
    {
        string imageName = "brick";

        if (card == null)
        {
            CardImage.enabled = false;
            return;
        }
        CardImage.enabled = true;

        if (!IsReversed)
        {
            if (card.CardType != OKConstants.CardType.Joker)
            {
                imageName += string.Format("_{0}_{1}", (int)card.CardType, card.CardValue);
            }
            else
            {
                imageName = "joker";
            }
        }

        // Sprite names are the base name plus "_" and the theme: type 2, value 7 on theme 3 gives
        // brick_2_7_3. A reversed card keeps plain brick as its face name.
        frontCard = AssetBundleManager.Instance.GetSprite(imageName + "_" + CardTheme);
        reverseCard = AssetBundleManager.Instance.GetSprite("reverse_brick_" + CardTheme);
        CardImage.sprite = IsReversed ? reverseCard : frontCard;
    }

    public void PunchCard(float power)
    {
    }

    public Card GetCard()
    {
        if (card == null)
        {
            return null;
        }

        // Copies the panel's face state onto the shared Card object before returning it, so
        // callers see whether it is face down.
        card.IsReversed = IsReversed;
        return card;
    }

    public void SetReversed(bool isReversed)
    {

        IsReversed = isReversed;
        Show();

    }

    void Update()
    {
        // The step grows by 0.002 each frame, so from scale 1 the tile reaches 1.052, 1.106, 1.162
        // and 1.22, then 1.28, which clamps to 1.25. The speed depends on frame rate, and scale-up
        // wins if both flags are set.
        if (shouldScaleUp)
        {
            scaleFactor += 0.002f;
            transform.localScale = new Vector2(transform.localScale.x + scaleFactor, transform.localScale.y + scaleFactor);

            if (transform.localScale.x > 1.25f)
            {
                transform.localScale = new Vector2(1.25f, 1.25f);
                shouldScaleUp = false;
            }
        }
        else if (shouldScaleDown)
        {
            // After OnEndDrag resets the step to 0.05, the scale goes 1.202, 1.156, 1.112, 1.07
            // and 1.03, then 0.992, which clamps to 1.
            scaleFactor -= 0.002f;
            transform.localScale = new Vector2(transform.localScale.x - scaleFactor, transform.localScale.y - scaleFactor);

            if (transform.localScale.x < 1f)
            {
                transform.localScale = new Vector2(1f, 1f);
                shouldScaleDown = false;
            }
        }

        // A first click older than 0.25 s is forgotten; this is the double-tap window that
        // OnPointerClick relies on.
        if (clickCount >= 1 && Time.time - firstClickStart > 0.25f)
        {
            clickCount = 0;
        }

        if (IsMoving)
        {
            // Distance moved = time * speed.
            float timeSinceStarted = Time.time - timeStartedMoving;
            // This equals elapsed time times speed, and Vector2.Lerp clamps it to 1; at speed 2.5
            // the move lasts 0.4 s.
            float percentageComplete = timeSinceStarted / (1 / speed);

            // Set our position as a fraction of the distance between the markers.
            transform.position = Vector2.Lerp(origin, target, percentageComplete);

            if (percentageComplete >= 1f)
            {
                // IsMoving is cleared before the callback runs, so a move the callback starts is
                // not cut off.
                IsMoving = false;

                if (OnMoveComplete != null)
                {
                    OnMoveComplete();
                }

                BeganDrag = false;
            }
        }
        if (!PowerUpTimer.IsRunning && isHolded)
        {
            PowerUpTimer.Reset();
            PowerUpTimer.Start();
        }
        if (PowerUpTimer.IsRunning)
        {
            // Power is elapsed milliseconds times frame time times 2, capped at 100. For example,
            // 500 ms at a 0.02 s frame gives 20, which shows as a fill of 0.2.
            ThrowPower = Mathf.Min(PowerUpTimer.ElapsedMilliseconds * Time.deltaTime * 2f, 100f);
            var image = GameObject.Find("PowerUp").GetComponent<Image>();
            image.fillAmount = ThrowPower / 100f;
        }
    }

    public void MoveToPosition(Vector2 target)
    {
        this.target = target;

        // Origin is read before reparenting because SetParent with worldPositionStays false moves
        // the tile; the last line puts the tile back at origin.
        origin = transform.position;
           
        timeStartedMoving = Time.time;
        IsMoving = true;

        Canvas c = GameObject.Find("Canvas").GetComponent<Canvas>();
        transform.SetParent(c.transform, false);
        transform.SetSiblingIndex(5);
        transform.position = origin;
    }

    public void MoveToOrigin(Vector2 target, Action onAnimationComplete)
    {
        if (isMovingToSide)
        {
            return;
        }

        OnMoveComplete = () =>
        {
            OnMoveComplete = null;

            if (onAnimationComplete != null)
            {
                onAnimationComplete();
            }
        };
        MoveToPosition(target);
    }

    public void MoveToSide(SidePanel side, Action onAnimationComplete = null)
    {
        // On arrival the card data goes to the side panel and the tile is destroyed. The callback
        // still runs because Unity destroys objects at the end of the frame.
        isMovingToSide = true;
        speed = 2.5f;
        OnMoveComplete = () =>
         {
             side.AddCard(card);
             OnMoveComplete = null;
             Destroy(gameObject);

             if (onAnimationComplete != null)
             {
                 onAnimationComplete();
             }
         };
        MoveToPosition(side.gameObject.transform.position);
    }

    public void MoveToPlayer(PlayerGamePanel player, Action onAnimationComplete)
    {
        speed = 2.5f;
        OnMoveComplete = () =>
        {
            // The tile is destroyed on arrival without handing its card to anything.
            Destroy(gameObject);
            OnMoveComplete = null;
            if (onAnimationComplete != null)
            {
                onAnimationComplete();
            }
        };
        MoveToPosition(player.Avatar.transform.position);
    }

    public void MoveToDeck(Deck myDeck, Action onAnimationComplete)
    {
        if (isMovingToSide)
        {
            return;
        }

        CardHolderPanel cardHolder = myDeck.GetEmptyCardHolder();
        // With no free holder the tile does not move, and onAnimationComplete is never called.
        if (cardHolder == null)
        {
            return;
        }

        speed = 2.5f;
        OnMoveComplete = () =>
        {
            cardHolder.OnCardDropped(this, cardHolder);
            OnMoveComplete = null;

            if (onAnimationComplete != null)
            {
                onAnimationComplete();
            }
        };
        MoveToPosition(cardHolder.gameObject.transform.position);
    }

    public void MoveToDropZone(IDropRuleValidator zone, Action onAnimationComplete)
    {
        speed = 10f;
        OnMoveComplete = () =>
        {
            OnMoveComplete = null;

            if (onAnimationComplete != null)
            {
                onAnimationComplete();
            }
        };
        MoveToPosition(zone.Zone.transform.position);
    }

    public void MoveToCardHolder(CardHolderPanel chp, Action onAnimationComplete)
    {
        speed = 8f;
        CardPanel cp = this;
        OnMoveComplete = () =>
        {
            transform.SetParent(chp.transform, false);
            transform.localPosition = new Vector2(0f, 0f);
            chp.CardPanel = cp;
            OnMoveComplete = null;

            if (onAnimationComplete != null)
            {
                onAnimationComplete();
            }
        };

        MoveToPosition(chp.gameObject.transform.position);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsDraggable)
        {
            return;
        }

        if (OnCardDragged(this, transform.parent))
        {
            IsDragged = true;
            BeganDrag = true;
            Canvas c = GameObject.Find("Canvas").GetComponent<Canvas>();
            transform.SetParent(c.transform, false);
            // Turning off raycast blocking lets drop targets under the dragged tile receive
            // pointer events.
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y + 130f);
            shouldScaleUp = true;
            StopTimer();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Drag events are ignored until OnBeginDrag has accepted the drag, and while a move
        // animation controls the position.
        if (!BeganDrag || !IsDraggable || IsMoving)
        {
            return;
        }

        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        IsDragged = false;
        scaleFactor = 0.05f;
        
        CanvasGroup cvg = GetComponent<CanvasGroup>();
        // Without a CanvasGroup the method returns before the scale-down is scheduled, so the tile
        // stays enlarged.
        if (cvg == null)
        {
            return;
        }

        cvg.blocksRaycasts = true;

        transform.position = new Vector2(transform.position.x, transform.position.y);
        
        shouldScaleDown = true;
    }

    //double click state
    public void OnPointerClick(PointerEventData eventData)
    {
        // A second click inside the 0.25 s window fires OnDoubleTap. If OnDoubleTap is not set,
        // the count stays at 1 until Update clears it.
        if (clickCount == 0)
        {
            firstClickStart = Time.time;
            clickCount = 1;
        }
        else if (clickCount == 1 && OnDoubleTap != null)
        {
            OnDoubleTap(this);
            clickCount = 0;
        }
    }

    //button down state
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    //Button Up State
    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing ends any charge: the power-up object is destroyed, the stopwatch is cleared
        // and the fill returns to 0. ThrowPower keeps its last value.
        StopTimer();
        //Reset Functions
        PowerUpTimer.Reset();
        PowerUpTimer.Stop();
        isHolded = false;
        var image = GameObject.Find("PowerUp").GetComponent<Image>();
        image.fillAmount = 0;
    }

    //Sayaç Durdurma
    private void StopTimer()
    {
        Destroy(CurrentPowerUpObj);
    }
}

/*
 * Shows a banner naming the last player to break a jackpot pot, with avatar and name, sliding in
 * from the left or right edge. SetData sets Snap first (start position and mirroring on first
 * use), stores the profile, sets Type (header text and background sprites), then SetupLayout fills
 * the name and avatar and sets State to MAXIMIZE. The State setter drives all motion: it cancels
 * this object's tweens, slides it horizontally to an x that depends on the side, and a maximize
 * schedules an automatic minimize after 5 seconds. Clicking the panel toggles between minimized
 * and maximized, and HIDE slides it off and destroys it. isFirst is set in Awake and cleared by
 * the first maximize, so only the first snap positions and mirrors, and only the first maximize
 * waits one second.
 */
using UnityEngine;
using EvleTra;
using UnityEngine.UI;
using OKConstants;

/// <summary>
/// Pot jug panel.
/// </summary>
public class PotJugPanel : TELSAREXBaseMonoBehaviour
{
    /// <summary>
    /// This Pot State.
    /// </summary>
    public enum PotState
    {
        /// <summary>
        /// HIDE slides the panel off screen and destroys it, MINIMIZE leaves it partly in view
        /// without its texts, and MAXIMIZE shows the full panel.
        /// </summary>
        HIDE,
        MINIMIZE,
        MAXIMIZE
    }

    /// <summary>
    /// Snap Type.
    /// </summary>
    public enum SnapType
    {
        /// <summary>
        /// Left snaps start at x -264 and right snaps at x 2200; top snaps use y -246 and bottom
        /// snaps y -525, applied only on first use.
        /// </summary>
        SNAP_TO_TOP_LEFT,
        SNAP_TO_TOP_RIGHT,
        SNAP_TO_BOTTOM_LEFT,
        SNAP_TO_BOTTOM_RIGHT
    }

    /// <summary>
    /// Background Image.
    /// </summary>
    public Image BackgroundImage;
    /// <summary>
    /// Avatar Background Image.
    /// </summary>
    public Image AvatarBackgroundImage;
    /// <summary>
    /// Jug background.
    /// </summary>
    public Sprite JugBackground;
    /// <summary>
    /// Cruse Background.
    /// </summary>
    public Sprite CruseBackground;
    /// <summary>
    /// Jug Avatar Background.
    /// </summary>
    public Sprite JugAvatarBackground;
    /// <summary>
    /// Cruse Avatar Background.
    /// </summary>
    public Sprite CruseAvatarBackground;

    /// <summary>
    /// Header Text.
    /// </summary>
    public Text HeaderText;
    /// <summary>
    /// Player name text.
    /// </summary>
    public Text PlayerNameText;
    /// <summary>
    /// Panel button
    /// </summary>
    public Button PanelButton;
    /// <summary>
    /// Avatar Loader.
    /// </summary>
    public TELSAREXAvatarLoader AvatarLoader;

    private Profile _profile;
    /// <summary>
    /// The State setter writes this before its tween starts, so the getter reports the target state
    /// even mid-animation, which is what OnPanelButtonClick toggles on.
    /// </summary>
    private PotState _state;
    // Animation Status
    private bool isAnimating = false;
    // Is first run
    private bool isFirst = false;
    // Animation type
    private LeanTweenType animationType = LeanTweenType.easeInBack;
    // Pot Type
    private OKConstants.JackPotType _type;
    // Snap Type
    private SnapType _snap;

    public PotState State
    {
        get
        {
            return _state;
        }
        set
        {
         
            if (this == null || this.gameObject == null)
            {
                return;
            }

            // Cancels every tween on this object, including a pending auto-minimize call, so a
            // click or new state after a maximize drops the old 5-second timer.
            LeanTween.cancel(this.gameObject);

            this._state = value;

            this.isAnimating = true;
            switch (value)
            {
                case PotState.HIDE:
                    // The hide targets equal the first-run start positions set by Snap, so the
                    // panel leaves toward the side it came from.
                    float moveXTo = -264;
                    if (Snap == SnapType.SNAP_TO_TOP_RIGHT || Snap == SnapType.SNAP_TO_BOTTOM_RIGHT) {
                        moveXTo = 2200f;
                    }
                                                           
                    LeanTween.moveX(this.gameObject.GetComponent<RectTransform>(), moveXTo, 0.5f).setEase(this.animationType).setOnComplete(() => 
                        {
                            this.isAnimating = false;
                            this.gameObject.SetActive(false);
                            // Completion destroys the object, so HIDE is final for this instance.
                            Destroy(this.gameObject);
                        
                    });
                    break;
                case PotState.MINIMIZE:
                    // Minimized x sits 144 units in from the hidden x on the left (-264 to -120)
                    // and 148 on the right (2200 to 2052).
                    float moveXToMin = -120;
                    if (Snap == SnapType.SNAP_TO_TOP_RIGHT || Snap == SnapType.SNAP_TO_BOTTOM_RIGHT) {
                        moveXToMin = 2052;
                    }
                    this.gameObject.SetActive(true);
                    // The button rect fills the whole panel while minimized; in the maximized
                    // state its right edge is pulled in by 120 units.
                    PanelButton.GetComponent<RectTransform>().offsetMin = new Vector2(0,0);
                    PanelButton.GetComponent<RectTransform>().offsetMax = new Vector2(0,0);
                        
                    LeanTween.moveX(this.gameObject.GetComponent<RectTransform>(), moveXToMin, 0.5f).setEase(this.animationType).setOnComplete(() =>
                        {
                            // The callback may run after the object is destroyed; the texts are
                            // hidden only once the slide has finished.
                            if (this.HeaderText != null && this.PlayerNameText != null && this.gameObject != null && this != null)
                            {
                                this.HeaderText.gameObject.SetActive(false);
                                this.PlayerNameText.gameObject.SetActive(false);
                                this.isAnimating = false;
                            }   
                        });
                    break;
                case PotState.MAXIMIZE:
                    // Maximized x is 250 on the left and 1646 on the right.
                    float moveXToMax = 250;
                    if (Snap == SnapType.SNAP_TO_TOP_RIGHT || Snap == SnapType.SNAP_TO_BOTTOM_RIGHT) {
                        moveXToMax = 1646;
                    }
                    this.gameObject.SetActive(true);
                    this.HeaderText.gameObject.SetActive(true);
                    this.PlayerNameText.gameObject.SetActive(true);
                    PanelButton.GetComponent<RectTransform>().offsetMin = new Vector2(0,0);
                    PanelButton.GetComponent<RectTransform>().offsetMax = new Vector2(-120,0);
                    // The first maximize waits 1 second because isFirst is still true from Awake;
                    // later ones start at once.
                    LeanTween.moveX(this.gameObject.GetComponent<RectTransform>(), moveXToMax, 0.5f).setEase(this.animationType).setDelay(this.isFirst ? 1.0f : 0.0f).setOnComplete(() => 
                        {
                            this.isAnimating = false;
                       });

                    // Auto Minimize
                    LeanTween.delayedCall (this.gameObject, 5f, () => {
                        this.State = PotState.MINIMIZE;
                    });

                    // Cleared only after the delay above has read it, so the one-second wait
                    // applies just once.
                    this.isFirst = false;
                    break;
                default:
                    break;
            }


        }
    }

    public OKConstants.JackPotType Type
    {
        get
        {
            return _type;
        }
        // BUCKET and JUG share the jug sprites and only CRUSE uses its own; any other value stores
        // the type but leaves header and sprites unchanged.
        set
        {
            this._type = value;

            switch (value)
            {
                case OKConstants.JackPotType.BUCKET:
                    this.HeaderText.text = "SON ÇANAK KIRAN";
                    this.BackgroundImage.sprite = this.JugBackground;
                    this.AvatarBackgroundImage.sprite = this.JugAvatarBackground;
                    break;
                case OKConstants.JackPotType.CRUSE:
                    this.HeaderText.text = "SON KÜP KIRAN";
                    this.BackgroundImage.sprite = this.CruseBackground;
                    this.AvatarBackgroundImage.sprite = this.CruseAvatarBackground;

                    break;
                case OKConstants.JackPotType.JUG:
                    this.HeaderText.text = "SON ÇÖMLEK KIRAN";

                    this.BackgroundImage.sprite = this.JugBackground;
                    this.AvatarBackgroundImage.sprite = this.JugAvatarBackground;
                    break;
                default:
                    break;
            }
        }
    }

    public SnapType Snap
    {
        get
        {
            return _snap;
        }
        // The value is always stored, and the State setter reads it for its target x on every
        // change, but positioning and mirroring happen only while isFirst is true.
        set
        {
            _snap = value;

            switch (value)
            {
                case SnapType.SNAP_TO_TOP_LEFT:
                    if (this.isFirst)
                    {
                        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-264, -246);
                    }

                    break;
                case SnapType.SNAP_TO_BOTTOM_LEFT:
                    if (this.isFirst)
                    {
                        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-264, -525);
                    }
                    break;
                case SnapType.SNAP_TO_TOP_RIGHT:
                    if (this.isFirst)
                    {
                        // Mirrors the panel before placing it at x 2200 for the right-hand side.
                        ReverseObject();
                    
                        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(2200, -246);
                    }
                    break;
                case SnapType.SNAP_TO_BOTTOM_RIGHT:
                    if (this.isFirst)
                    {
                        ReverseObject();

                        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(2200, -525);
                    }
                    break;
            }
        }
    }


    public void ReverseObject() {
        // Sets the root's x scale to -1, then the avatar and both texts get -1 as well so they are
        // flipped again inside the mirrored parent; assigning -1 instead of negating means a
        // repeat call changes nothing.
        this.gameObject.GetComponent<RectTransform>().localScale = new Vector3(-1, this.gameObject.GetComponent<RectTransform>().localScale.y, this.gameObject.GetComponent<RectTransform>().localScale.z);
        this.AvatarLoader.GetComponent<RectTransform>().localScale = new Vector3(-1, this.AvatarLoader.GetComponent<RectTransform>().localScale.y, this.AvatarLoader.GetComponent<RectTransform>().localScale.z);
        this.HeaderText.GetComponent<RectTransform>().localScale = new Vector3(-1, this.HeaderText.GetComponent<RectTransform>().localScale.y, this.HeaderText.GetComponent<RectTransform>().localScale.z);
        this.HeaderText.alignment = TextAnchor.MiddleLeft;
        this.PlayerNameText.GetComponent<RectTransform>().localScale = new Vector3(-1, this.PlayerNameText.GetComponent<RectTransform>().localScale.y, this.PlayerNameText.GetComponent<RectTransform>().localScale.z);
        this.PlayerNameText.alignment = TextAnchor.MiddleLeft;
    }

    /// <summary>
    /// Sets the data.
    /// </summary>
    /// <param name="profile">Profile.</param>
	public void SetData(Profile profile, OKConstants.JackPotType type, SnapType snap = SnapType.SNAP_TO_TOP_LEFT)
	{
        // Snap is set first, while isFirst is still true, because placement only happens then;
        // SetupLayout at the end triggers MAXIMIZE, which clears isFirst.
        this.Snap = snap;

		this._profile = profile;
		this.Type = type;
		this.SetupLayout();
	}

    /// <summary>
    /// Setups the layout.
    /// </summary>
    public void SetupLayout()
    {
        // With a null profile the name text keeps its previous value, but the avatar loader is
        // still called with null.
        if (_profile != null)
        {
            this.PlayerNameText.text = _profile.Name.Truncate(12).ToUpperTR();
        }

		this.AvatarLoader.SetAvatar(_profile, false, false);
        this.State = PotState.MAXIMIZE;
    }

    private void Awake()
    {
        // Marks the instance as fresh so the first Snap places it and the first maximize is
        // delayed.
        isFirst = true;
    }

    /// <summary>
    /// Raises the panel button click event.
    /// </summary>
	public void OnPanelButtonClick()
	{
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);

		// MINIMIZE toggles to MAXIMIZE, and any other current state toggles to MINIMIZE.
		State = State == PotState.MINIMIZE ? PotState.MAXIMIZE : PotState.MINIMIZE;
	}
}

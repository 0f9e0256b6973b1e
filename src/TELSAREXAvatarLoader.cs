/*
 * Loads a profile's avatar into a circular frame, either downloaded through HTTPAPI at the frame's
 * size or, for the local player with caching on, read from a JPEG in persistent storage. SetAvatar
 * records the profile, then LoadImg or LoadCachedImg shows a spinner, skips the load when the URL
 * equals the last one, and sets the sprite when it arrives. The spinner hides on reply or after a
 * ten-second delayed call, which each new load cancels. Taps open a profile panel or fade in a
 * larger full image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using EvleTra;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using System.IO;

/// <summary>
/// Name maybe wrong for this component. It is Load the avatar in the given size.
/// </summary>
public class TELSAREXAvatarLoader : TELSAREXBaseMonoBehaviour
{
    /// <summary>
    /// Selects the frame and placeholder mask sprites in Awake: InGameAvatar uses the green pair,
    /// and any other value uses the purple pair.
    /// </summary>
    public enum AvatarType
    {
        ProfileAvatar,
        InGameAvatar
    }

    public Image playerAvatar;              // This is the actual avatar image. The bordering does not belong to this.
    public Image circleImage;               // This is the circle image which will give the border to the avatar. Need to be set in inspector according to the avatar type.

    public AvatarType avatarType;

    public UnityAction didTapOnProfileAction;


    private ProfilPanel profilePanel;
    private Profile profile;

    private GameObject indicator;           // This will be the image which will play the animation
    private CanvasGroup playerAvatarCanvasGroup;

    /// <summary>
    /// URL of the last requested image. When it is null, the next load always goes ahead; both load
    /// methods skip the load when the profile's URL equals it.
    /// </summary>
    private string previousURL;
    /// <summary>
    /// Id of the pending ten-second LeanTween call that hides the spinner. It is cancelled on each
    /// new load and on destroy.
    /// </summary>
    private int delayedCallId;
    private bool didClickToShowFullImage = false;

    public Image FullImage;
    public GameObject FullImagePanel;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        Sprite circleSprite,avatarMask;

        switch (avatarType)
        {
            case AvatarType.InGameAvatar:
                circleSprite = Resources.Load<Sprite>("circle_green");
                avatarMask = Resources.Load<Sprite>("profile_mask_green");
                break;
            case AvatarType.ProfileAvatar:
                circleSprite = Resources.Load<Sprite>("circle_purple");
                avatarMask = Resources.Load<Sprite>("profile_mask_purple");
                break;
            default:
                circleSprite = Resources.Load<Sprite>("circle_purple");
                avatarMask = Resources.Load<Sprite>("profile_mask_purple");

                break;

        }

        // The mask sprite only fills an empty avatar image, so a sprite already set on the prefab
        // is kept.
        circleImage.sprite = circleSprite;

        //Reset to beginning as someone other use it

        if (playerAvatar.sprite == null)
            playerAvatar.sprite = avatarMask;

        // This canvas group drives the fade-in in SetSprite. Starting at alpha 0 keeps the avatar
        // image hidden until the first image is applied.
        playerAvatarCanvasGroup = playerAvatar.gameObject.AddComponent<CanvasGroup>();
        playerAvatarCanvasGroup.alpha = 0;

        if (FullImagePanel != null)
        {
            FullImagePanel.SetActive(false);
            // The GetComponent result is used directly, so FullImagePanel must carry a
            // CanvasGroup.
            FullImagePanel.GetComponent<CanvasGroup>().alpha = 0;
        }
    }

    void OnEnable()
    {

        // Loads are skipped while the object is inactive, so enabling it again with a profile set
        // catches up. LoadImg still skips the request if the URL is unchanged.
        if (profile != null)
        {
            LoadImg();
        }


    }

    public void ClearUI()
    {
        // Only the sprite and spinner are cleared. The profile and last URL are kept, so a later
        // SetAvatar for the same profile with no flags still returns early.
        playerAvatar.sprite = null;

        if (indicator != null)
            indicator.SetActive(false);
    }


    public void SetAvatar(Profile profile, bool forceProfile = false, bool preset = false)
    {

        if (profile == null)
        {
            this.profile = null;
            previousURL = string.Empty;
            ClearUI();
            return;
        }

        // The same profile with neither flag set changes nothing. The preset flag passes this
        // check without clearing previousURL, so the image reloads only if the URL changed. The
        // forceProfile flag also clears previousURL, so the load always goes ahead.
        if (this.profile != null && this.profile.Id == profile.Id
            && forceProfile == false
            && preset == false)
        {
            return;
        }

        if (forceProfile)
        {
            previousURL = null;
        }


        // The cached path is taken only for the local player, with a forced reload, caching
        // enabled and the object active. If no <id>.jpg file exists in persistentDataPath, it
        // returns and leaves the previous profile and image in place.
        if (forceProfile == true
            && ProfileViewModel.Instance.MyProfile != null
            && SettingsManager.Instance.ShouldUseCacheImage
            && profile.Id == ProfileViewModel.Instance.MyProfile.Id
            && this.gameObject.activeInHierarchy)
        {
            var filepath = Application.persistentDataPath + "/" + ProfileViewModel.Instance.MyProfile.Id + ".jpg";
            if (!File.Exists(filepath))
            {
                return;
            }
            var bytes = File.ReadAllBytes(filepath);
            // LoadImage replaces the 640x640 starting size with the file's own dimensions, and the
            // sprite spans the whole texture with a centre pivot.
            Texture2D texture = new Texture2D(640, 640);
            texture.LoadImage(bytes);
            Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            this.profile = profile;
            LoadCachedImg(sprite);

        }
        else
        {
            this.profile = profile;

            // While inactive, only the profile is stored, and OnEnable loads the image later.
            if (this.gameObject.activeInHierarchy)
                LoadImg();

        }
    }

    private void ShowIndicator()
    {
        // Reuses a child named ActivityIndicator if one exists; otherwise it instantiates the
        // resource once and keeps the reference. The indicator needs an AnimationImage child with
        // an Animator.
        Transform indicatorTransform = this.transform.Find("ActivityIndicator");
        if (indicatorTransform == null)
        {
            if (indicator == null)
                indicator = Instantiate(Resources.Load<GameObject>("ActivityIndicator"), this.transform, false);
        }
        else
        {
            indicator = indicatorTransform.gameObject;
        }

        RectTransform rt = indicator.GetComponent<RectTransform>();
        rt.localScale = new Vector2(.5f, .5f);

        Transform animationImage = indicator.transform.Find("AnimationImage");
        Animator animator = animationImage.gameObject.GetComponent<Animator>();
        animator.enabled = true;
    }

    private void LoadImg()
    {
        // ignore last async method if not completed yet
        LeanTween.cancel(delayedCallId);

        ShowIndicator();

        // Last check about size, this is not nice, what if the avatar is not profile/lobby image?
        int height;
        int width;
        // The request size comes from the LayoutElement's minimum size when one exists. Otherwise
        // it uses the extent between world corners 0 and 2 (bottom-left and top-right); for
        // example, corners at (100,50) and (228,178) give a 128x128 request.
        LayoutElement le = GetComponent<LayoutElement>();
        if (le != null)
        {
            width = (int)le.minWidth;
            height = (int)le.minHeight;
        }
        else
        {
            Vector3[] v = new Vector3[4];
            RectTransform rt = GetComponent<RectTransform>();
            rt.GetWorldCorners(v);
            height = (int)System.Math.Abs(v[0].y - v[2].y);
            width = (int)System.Math.Abs(v[0].x - v[2].x);
        }


        // The URL is recorded as soon as the request is made, so a second call before the reply
        // does not request again. The error handler is empty, so after a failure only the
        // ten-second delayed call hides the spinner.
        if (previousURL == null || (previousURL != null && profile.AvatarURL != previousURL))
        {
            indicator.SetActive(true);
            HideIndicatorDelayed();
            HTTPAPI.Instance.LoadAvatar(profile.Id, profile.AvatarURL, width, height, SetSprite, (error) =>
            {
            });

            previousURL = profile.AvatarURL;
        }else
        {
            if (indicator != null)
                indicator.SetActive(false);
        }
    }

    /// <summary>
    /// Follows the same steps as LoadImg, but applies the already-decoded file sprite at once,
    /// tagged with the local profile's id so that SetSprite's id check accepts it. SetAvatar clears
    /// previousURL before taking this path, so the branch below that applies the sprite is the one
    /// taken.
    /// </summary>
    private void LoadCachedImg(Sprite sprite)
    {
        // ignore last async method if not completed yet
        LeanTween.cancel(delayedCallId);

        ShowIndicator();

        // Last check about size, this is not nice, what if the avatar is not profile/lobby image?
        int height;
        int width;
        LayoutElement le = GetComponent<LayoutElement>();
        if (le != null)
        {
            width = (int)le.minWidth;
            height = (int)le.minHeight;
        }
        else
        {
            Vector3[] v = new Vector3[4];
            RectTransform rt = GetComponent<RectTransform>();
            rt.GetWorldCorners(v);
            height = (int)System.Math.Abs(v[0].y - v[2].y);
            width = (int)System.Math.Abs(v[0].x - v[2].x);
        }


        if (previousURL == null || (previousURL != null && profile.AvatarURL != previousURL))
        {
            indicator.SetActive(true);
            HideIndicatorDelayed();
            SetSprite(sprite, ProfileViewModel.Instance.MyProfile.Id);

            previousURL = profile.AvatarURL;
        }else
        {
            if (indicator != null)
            {
                indicator.SetActive(false);
            }
        }
    }

	override protected void OnDestroy()
	{
		LeanTween.cancel(delayedCallId);
		base.OnDestroy();
	}

    // ---------------------------------------------------------- Methods connected with async methods.

    private void HideIndicatorDelayed()
    {
        LeanTween.cancel(delayedCallId);
        // Schedules the spinner to hide after ten seconds in case no reply arrives, replacing any
        // earlier scheduled call.
        delayedCallId = LeanTween.delayedCall(10, HideIndicator).id;
    }

    private void HideIndicator()
    {
		// Unity's overloaded equality makes this == null true once the component is destroyed, so
		// late callbacks do nothing.
		if (this == null || gameObject == null || indicator == null)
			return;

        indicator.SetActive(false);
    }


    private void SetSprite(Sprite sprite, string id)
    {
        if (this == null || gameObject == null || indicator == null || playerAvatarCanvasGroup == null)
			return;

        if (indicator != null)
            indicator.SetActive(false);

        // Ignores a response for a profile other than the current one (or for a cleared avatar). A
        // reused cell can receive a late reply for its previous player.
        if (this.playerAvatar != null && !playerAvatar.IsDestroyed() && id == profile?.Id)
        {
            // Resetting the alpha to 0 before swapping the sprite makes each new image fade in
            // from nothing over one second.
            playerAvatarCanvasGroup.alpha = 0;
            playerAvatar.sprite = sprite;
            LeanTween.alphaCanvas(playerAvatarCanvasGroup, 1f, 1f).setEase(LeanTweenType.easeOutBack);

        }
    }

    // ---------------------------------------------------------- Onclick listeners


    public void didTapOnProfile()
    {

        // Bots get no profile panel, and VIP profiles use the ProfilPanelVip prefab. The panel is
        // parented to the first Canvas that FindObjectOfType returns.
        if (profile != null && profile.IsBot == false)
        {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeIn);
            Canvas canvas = UnityEngine.Object.FindObjectOfType(typeof(Canvas)) as Canvas;
            string prefabName = "ProfilPanel";
            if (profile.isVip == true)
                prefabName = "ProfilPanelVip";

            profilePanel = Instantiate<ProfilPanel>(Resources.Load<ProfilPanel>(prefabName));
            profilePanel.SetData(profile.Id);
            profilePanel.transform.SetParent(canvas.transform, false);
        }
    }

    public void didTapOnCloseProfile()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeOut);
        // Relies on profilePanel having been set by didTapOnProfile. It hides and detaches the
        // panel, then drops the reference.
        profilePanel.gameObject.SetActive(false);
        profilePanel.transform.SetParent(null);
        profilePanel = null;
    }

    // ---------------------------------------------------------- FullSize image stuff

    public void ShowFullImage()
    {
        // No possible image if no profile. In edit mode it is possible
        if (profile == null)
            return;

        // Blocks repeated requests until the full-size load answers; a failed load clears the flag
        // and hides the spinner, so a later tap tries again.
        if (didClickToShowFullImage == true)
            return;

        didClickToShowFullImage = true;
        ShowIndicator();
        indicator.SetActive(true);
        // The request uses a fixed 1000 by 1000 size rather than the frame's size.
        HTTPAPI.Instance.LoadAvatar(profile.Id, profile.AvatarURL, 1000, 1000, SetFullImage, (error) =>
        {
            didClickToShowFullImage = false;
            if (indicator != null)
                indicator.SetActive(false);
        });

    }

    private void SetFullImage(Sprite sprite, string id)
    {
        // The flag is cleared before the destroyed check, so any reply allows the next tap.
        didClickToShowFullImage = false;
        if (this == null || gameObject == null || FullImage == null || FullImagePanel == null)
            return;

        if (indicator != null)
            indicator.SetActive(false);

        //Make the fullimage alpha to 0
        FullImagePanel.GetComponent<CanvasGroup>().alpha = 0;
        FullImage.sprite = sprite;

        //Activate fullimage
        FullImagePanel.SetActive(true);


        //play Animation
        LeanTween.alphaCanvas(FullImagePanel.GetComponent<CanvasGroup>(), 1, 0.3f);

    }

    public void CloseFullImage()
    {

        // Fades the panel out over 0.3 seconds and deactivates it only when the fade ends. The
        // checks cover a component that was destroyed during the fade.
        LeanTween.alphaCanvas(FullImagePanel.GetComponent<CanvasGroup>(), 0, 0.3f).setOnComplete(() =>
         {
             if (this == null || gameObject == null || FullImagePanel == null)
                 return;

             FullImagePanel.SetActive(false);
         });
    }
}

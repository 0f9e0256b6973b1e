/*
 * Loads a profile's avatar into an Image and fades it in, showing an activity indicator while it
 * loads. SetAvatar stores the profile and either loads at once or activates the object so that
 * OnEnable loads it. LoadImg works out the request size, shows the indicator with a 10 s fallback
 * hide, and asks HTTPAPI for the image. SetSprite handles the response: it hides the indicator and
 * fades the avatar in only if the response id still matches the current profile.
 */
using System;
using UnityEngine;
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using UnityEngine.UI;
using EvleTra;

public class CommunityAvatarLoader : TELSAREXBaseMonoBehaviour
{
    public Image playerAvatar;

    private GameObject indicator;
    private Profile profile;
    private CanvasGroup playerAvatarCanvasGroup;

    string previousURL;
    public Sprite emptySprite;

    private int delayedCallId;


    protected override void Awake()
    {
        base.Awake();
        // The avatar starts fully transparent, and SetSprite fades this group in.
        playerAvatarCanvasGroup = playerAvatar.gameObject.AddComponent<CanvasGroup>();
        playerAvatarCanvasGroup.alpha = 0;
    }

    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame 
    void Update()
    {
    }

    private void OnEnable()
    {
        if (profile != null)
        {
            LoadImg();
        }
    }

    protected override void OnDestroy()
    {
        // Cancels the pending indicator hide so its callback does not run against this destroyed
        // component.
        LeanTween.cancel(delayedCallId);
        base.OnDestroy();
    }


    public void ClearUI()
    {
        gameObject.SetActive(false);

        if (indicator != null)
        {
            indicator.SetActive(false);
        }
    }

    public void SetAvatar(Profile profile)
    {
        if (profile == null)
        {
            this.profile = null;
            previousURL = string.Empty;
            ClearUI();
            return;
        }

        // With the same profile id nothing reloads, even if the avatar URL has changed.
        if (this.profile != null && this.profile.Id == profile.Id)
        {
            return;
        }

        this.profile = profile;

        // Only the avatar is hidden (an earlier fade-in stopped) until SetSprite fades it in; the
        // object stays active so its child indicator shows during the load. An object not active
        // in the scene is set active and loads through OnEnable once it is.
        LeanTween.cancel(playerAvatar.gameObject);
        playerAvatarCanvasGroup.alpha = 0;
        if (gameObject.activeInHierarchy)
        {
            LoadImg();
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    private void LoadImg()
    {
        LeanTween.cancel(delayedCallId);
        ShowIndicator();

        int height;
        int width;

        LayoutElement le = GetComponent<LayoutElement>();
        // The size comes from the LayoutElement minimum if one exists, otherwise from the world
        // corners, where corner 0 is bottom-left and corner 2 is top-right. For example, corners
        // (10,20) and (110,140) give 100 by 120.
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
            height = (int)Math.Abs(v[0].y - v[2].y);
            width = (int)Math.Abs(v[0].x - v[2].x);
        }

        indicator.SetActive(true);
        // The indicator hides itself after 10 s even if no response arrives.
        HideIndicatorDelayed();

        Singleton<HTTPAPI>.Instance.LoadAvatar(profile.Id, profile.AvatarURL, width, height, (sprite, id) => SetSprite(sprite, id), s => { });
        previousURL = profile.AvatarURL;
    }

    private void SetSprite(Sprite sprite, string id)
    {
        // Unity's overloaded null check catches a component that was destroyed while the request
        // was pending.
        if (this == null || gameObject == null || indicator == null || playerAvatarCanvasGroup == null)
        {
            return;
        }
        if (indicator != null)
        {
            indicator.SetActive(false);
        }

        // A different id means a late response for an earlier profile, and it is dropped.
        if (playerAvatar != null && !playerAvatar.IsDestroyed() && profile != null && id == profile.Id)
        {
            gameObject.SetActive(true);
            playerAvatarCanvasGroup.alpha = 0;
            playerAvatar.sprite = sprite;
            LeanTween.alphaCanvas(playerAvatarCanvasGroup, 1f, 1f).setEase(LeanTweenType.easeOutBack);
        }
    }

    private void ShowIndicator()
    {
        // Reuses a child named ActivityIndicator; otherwise it instantiates the Resources prefab
        // once and keeps it in indicator.
        Transform indicatorTransform = transform.Find("ActivityIndicator");
        if (indicatorTransform == null)
        {
            if (indicator == null)
            {
                GameObject resource = Resources.Load<GameObject>("ActivityIndicator");
                indicator = Instantiate(resource, transform, false);
            }
        }
        else
        {
            indicator = indicatorTransform.gameObject;
        }

        RectTransform rt = indicator.GetComponent<RectTransform>();
        rt.localScale = new Vector2(0.5f, 0.5f);

        Transform animationImage = indicator.transform.Find("AnimationImage");
        Animator animator = animationImage.gameObject.GetComponent<Animator>();
        animator.enabled = true;
    }

    private void HideIndicator()
    {
        if (this == null || gameObject == null || indicator == null)
        {
            return;
        }
        indicator.SetActive(false);
    }

    void HideIndicatorDelayed()
    {
        LeanTween.cancel(delayedCallId);
        delayedCallId = LeanTween.delayedCall(10, () => HideIndicator()).id;
    }

}

/*
 * Level-up popup that plays a sound and shows the player's level, with an optional unlocked item
 * picture and text supplied through SetImage and SetUnlockText. Awake hides both so they appear
 * only when set. Close works only after LetItClose, then fades out and destroys the panel. Share
 * posts the new level to Facebook, or shows an alert when no account is linked.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using EvleTra;
using Assets.Scripts.BaseObjects;
using Facebook.Unity;

public class LevelUpPanel : MonoBehaviour
{
    public Text LevelText;
    public Image UnlockedItemImage;
    public Text UnlockText;

    bool canClose, isClosing;

    void Awake()
    {
        UnlockedItemImage.gameObject.SetActive(false);
        UnlockText.gameObject.SetActive(false);
    }
    void Start()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.LevelUp);
        canClose = false;
        isClosing = false;
        if (ProfileViewModel.Instance.MyProfile != null)
            LevelText.text = ProfileViewModel.Instance.MyProfile.Level.FormatTR();
    }

    public void SetImage(Sprite s)
    {
        UnlockedItemImage.gameObject.SetActive(true);
        UnlockedItemImage.sprite = s;
        
        UnlockedItemImage.SetNativeSize();
        // Rotate is relative, so each call adds another -34 degree tilt about the z axis, after
        // the image is resized to the sprite's native size.
        UnlockedItemImage.transform.Rotate(0, 0, -34);
    }

    public void SetUnlockText(string text)
    {
        UnlockText.gameObject.SetActive(true);
        UnlockText.text = text;
    }

    public void LetItClose()
    {
        canClose = true;
    }

    /// <summary>
    /// Destroys the panel only after Close has set isClosing, and only while the object still
    /// exists.
    /// </summary>
    public void TryToDestroy()
    {
        if (!isClosing)
            return;
        
        if (this == null || gameObject == null)
            return;
        
        Destroy(gameObject);
    }

    public void Share()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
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
        FacebookManager fbmanager = Singleton<FacebookManager>.Instance;
        OKConstants.FBWallPostType type = OKConstants.FBWallPostType.LevelUp;

		Dictionary<string, string> replaceData = new Dictionary<string, string>();
        replaceData.Add("level", ProfileViewModel.Instance.MyProfile.Level.FormatTR());

        StartCoroutine(fbmanager.ShareScreen(type, replaceData));
    }

    public void Close()
    {
        if (!canClose)
            return;

        // Clearing canClose makes further Close calls return at once while the fade runs.
        canClose = false;
        isClosing = true;
        LeanTween.alphaCanvas(gameObject.AddComponent<CanvasGroup>(), 0f, 0.3f).setOnComplete(() =>
		{
			if (this == null || gameObject == null)
				return;

			Destroy(gameObject);
		});
    }




}

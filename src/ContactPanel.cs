/*
 * Modal contact form that fades and slides in and blocks the scene underneath while open. It
 * either closes with an animation or opens a prefilled support mail. A static reference allows one
 * panel at a time.
 */
using EvleTra;
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;

public class ContactPanel : MonoBehaviour
{
    public Text NameText;
    public Text EmailText;
    public Text SubjectText;
    public GameObject Content;
    public CanvasGroup CG;

    /// <summary>
    /// Set by the first panel to start and cleared by Close, so a second copy started while one is
    /// open destroys itself.
    /// </summary>
    private static GameObject instance = null;

    // Use this for initialization
    void Start()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeIn);
        if (instance == null)
        {
            instance = gameObject;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        GameAnalyticsManager.Instance.TrackDesignEvent("PageView:" + GetType().Name);
        // Marks the scene below as inactive for as long as the panel is open.
        SceneManager.Instance.IsSceneActive = false;
        SetupForAnimation();
        PlayIntroAnimation();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    public void Close()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.ScreenFadeOut);
        instance = null;
        SceneManager.Instance.IsSceneActive = true;
        PlayOutroAnimation();
    }

    public void Send()
    {
        AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
        string email = ConfigManager.Instance.ContactMail;
        string subject = "OkeyKolik Destek".EscapeURL();
        string body = SubjectText.text;
        body += "\n\n___________________________________\n\n";
        body += "Bu bilgiler gereklidir, lütfen silmeyin!\n\n";
        body += "User Id:\t\t\t" + ProfileViewModel.Instance.MyProfile.Id + "\n";
        body += "Version:\t\t\t" + Application.version + "\n";
        body += "Platform:\t\t\t" + Application.platform + "\n";
        body += "Device Model:\t\t" + SystemInfo.deviceModel + "\n";
        body += "OS:\t\t\t\t" + SystemInfo.operatingSystem + "\n";
        body += "Memory Size:\t\t" + SystemInfo.systemMemorySize.FormatTR() + " MB\n";
        body += "\n___________________________________\n";
        // The user's text comes first, then the device details. The whole body is trimmed and
        // URL-escaped before going into the mailto link, as the subject is.
        body = body.Trim().EscapeURL();
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        // Send destroys the panel directly; the scene underneath is marked active again as Close
        // does.
        SceneManager.Instance.IsSceneActive = true;
        Destroy(gameObject);
    }

    private void SetupForAnimation()
    {
        CG.alpha = 0;
        // Starts invisible, with the content 1.5 heights above its resting place.
        Content.transform.localPosition = new Vector3(0, (Content.GetHeight() * 1.5f));
    }

    private void PlayIntroAnimation()
    {
        LeanTween.alphaCanvas(CG, 1, 0.4f);
        // The slide starts 0.5 s in, after the 0.4 s fade has finished.
        LeanTween.moveLocalY(Content, 0, 0.4f).setEase(LeanTweenType.easeOutBack).setDelay(0.5f);
    }

    private void PlayOutroAnimation()
    {
        LeanTween.moveLocalY(Content, (Content.GetHeight() * 1.5f), 0.3f).setEase(LeanTweenType.easeInBack);
        LeanTween.alphaCanvas(CG, 0.0f, 0.3f).setDelay(0.3f);
        // The 0.6 s delay is the 0.3 s slide plus the 0.3 s delayed fade. The check skips the
        // destroy if the panel is already gone, for example after Send.
        LeanTween.delayedCall(0.6f, () =>
        {
            if (this == null || gameObject == null)
            {
                return;
            }

            Destroy(gameObject);
        });
    }
}

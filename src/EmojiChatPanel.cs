/*
 * Hooks each emoji button to a WSAPI send, either as a public emoji or as a private chat message
 * to ParticipantId, and then blocks further sends for three seconds. One shared flag gates every
 * click, and the coroutine, OnEnable or SetEnabled set it back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.BaseObjects;

public class EmojiChatPanel : MonoBehaviour
{

    public bool IsPrivate = false;

    public string ParticipantId;

    public Button[] EmojiBtns;

    private bool isEnabled = true;


    #region Unity methods

    void Start()
    {
        for (var i = 0; i < EmojiBtns.Length; i++)
        {
            if (IsPrivate)
            {
                // The button index is cast straight to the enum, so button order must match enum
                // value order; declaring type inside the loop gives each lambda its own value.
                OKConstants.PCEmojiType type = (OKConstants.PCEmojiType)i;
                EmojiBtns[i].onClick.AddListener(() =>
                {
                    this.OnPCEmojiClicked(type);
                });
            }
            else
            {
                OKConstants.EmojiType type = (OKConstants.EmojiType)i;
                EmojiBtns[i].onClick.AddListener(() =>
                {
                    this.OnEmojiClicked(type);
                });
            }

        }
    }
    #endregion

    private void OnEmojiClicked(OKConstants.EmojiType type)
    {
        if (isEnabled)
        {
            Singleton<WSAPI>.Instance.SendEmoji(type);
            isEnabled = false;
            StartCoroutine(EnableButtons());
        }
    }

    private void OnPCEmojiClicked(OKConstants.PCEmojiType type)
    {
        if (isEnabled)
        {
            if (!string.IsNullOrEmpty(ParticipantId))
            {
                Singleton<WSAPI>.Instance.SendChatMessage(ParticipantId, type, string.Empty);
            }
            // The cooldown starts even when ParticipantId is empty and nothing was sent.
            isEnabled = false;
            StartCoroutine(EnableButtons());
        }
    }

    private IEnumerator EnableButtons()
    {
        yield return new WaitForSeconds(3);
        isEnabled = true;
    }

    void OnEnable()
    {
        isEnabled = true;
    }
    public void SetEnabled(bool isEnabled)
    {
        this.isEnabled = isEnabled;
    }
}

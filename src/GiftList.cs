/*
 * Shows a gift picker panel that slides in from the right, loads gift categories over HTTP and
 * sends the chosen gift to ReceiverId over the socket API. Start claims the static instance slot,
 * marks the scene inactive and requests the items. The success callback stores the categories,
 * wires the dropdown and builds sections through CreateSections, which OnDropdownChanged reruns on
 * every choice. Each section calls back into SendGift, which either closes the panel and sends,
 * or, for a VIP gift and a non-VIP profile, shows a message that opens the shop.
 */
using Assets.Scripts.APIs;
using Assets.Scripts.BaseObjects;
using OKConstants;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GiftList : EvleTra.TELSAREXBaseMonoBehaviour
{
    public GameObject Content;
    public Dropdown GiftsDropdown;

    public GameObject SectionInstance;
    public Text CoinText;
    public Text GemText;
    public GameObject Indicator;

    public string ReceiverId;

    /// <summary>
    /// Shared by all panels: only the first started panel keeps running, and any later one destroys
    /// itself in Start until Close clears this slot.
    /// </summary>
    static GameObject instance;
    private EvleTra.GiftsCategory categories;

    void Start()
    {
        if (instance == null)
            instance = gameObject;
        else
        {
            Destroy(gameObject);
            return;
        }

        Singleton<EvleTra.SceneManager>.Instance.IsSceneActive = false;
        EvleTra.AudioManager.Instance.PlaySound(AudioType.ScreenFadeIn);

        gameObject.transform.position = new Vector2(Screen.width, 0);
        LeanTween.moveX(gameObject, 0, 0.4f).setEase(LeanTweenType.easeOutQuad);

        if (Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile != null)
        {
            CoinText.text = Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.Coin.FormatTR();
            GemText.text = Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.Gem.FormatTR();
        }

        Singleton<HTTPAPI>.Instance.GetItems(data =>
        {
            // The request can finish after the panel is destroyed; Unity's overloaded null check
            // keeps the callback away from destroyed UI.
            if(this == null || gameObject == null)
                return;

            categories = data;
            GiftsDropdown.OnChanged = OnDropdownChanged;
            GiftsDropdown.SetData(categories.Data);
            CreateSections();
            Indicator.SetActive(false);
        },
        obj =>
        {
            if(this == null || gameObject == null)
                return;

            Indicator.SetActive(false);
            Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Hediyeler yüklenemedi.", InfoMessageType.ConnectionError);
        });
    }

    public void Close()
    {
        EvleTra.AudioManager.Instance.PlaySound(AudioType.ScreenFadeOut);
        LeanTween.moveX(gameObject, Screen.width, 0.3f).setEase(LeanTweenType.easeInBack)
            .setOnComplete(() =>
            {
                Singleton<EvleTra.SceneManager>.Instance.IsSceneActive = true;
                // The slot is cleared only when the panel is still alive and active in the
                // hierarchy; otherwise it stays taken.
                if (this != null && gameObject != null && gameObject.activeInHierarchy)
                {
                    Destroy(gameObject);
                    instance = null;
                }
            });
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }    
    }

    void OnDropdownChanged(int index, object data)
    {
        CreateSections();
    }

    void CreateSections()
    {
        // Destroy is deferred to the end of the frame, so the children can be walked while being
        // destroyed, and the old sections disappear before the next frame.
        foreach (Transform obj in Content.transform)
        {
            Destroy(obj.gameObject);
        }

        // Index 0 builds one section per category from Data[1] onward, skipping Data[0]; any other
        // index builds a single section from the selected category.
        if (GiftsDropdown.SelectedIndex == 0)
        {
            for (int i = 1; i < categories.Data.Length; i++)
            {
                GameObject section = Instantiate(SectionInstance, Content.transform, false);
                GiftListSection script = section.GetComponent<GiftListSection>();
                script.OnSendGiftButtonClicked = SendGift;
                script.SetData(categories.Data[i]);
            }
        }
        else
        {
            GameObject section = Instantiate(SectionInstance, Content.transform, false);
            GiftListSection script = section.GetComponent<GiftListSection>();
            script.OnSendGiftButtonClicked = SendGift;
            script.SetData((EvleTra.ItemCategory) GiftsDropdown.SelectedData);
        }
    }

    public void SetReceiverId(string receiverId)
    {
        ReceiverId = receiverId;
    }

    public void SendGift(int giftId, bool isVip)
    {
        // ReceiverId must already be set through SetReceiverId or the inspector. Example: isVip
        // true with a non-VIP profile shows the message, and tapping it flags the VIP tab and
        // opens the shop panel under the object named Canvas; nothing is sent.
        if (isVip && !Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.isVip)
        {
            Singleton<InfoMessageManager>.Instance.DisplayNegativeMessage("Bu hediyeyi gönderebilmeniz için VIP üye olmalısın !", InfoMessageType.SendVipGiftError, () =>
            {
                Singleton<ShopManager>.Instance.ShouldOpenVIPTab = true;
                Instantiate(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
            });
            return;
        }
        Close();
        Singleton<WSAPI>.Instance.SendGift(ReceiverId, giftId);
    }
}

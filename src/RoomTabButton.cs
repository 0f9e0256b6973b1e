/*
 * Renders one room tab in a horizontal room bar. SetRoomData stores a room, writes its title and
 * player count into the tab's texts, and switches between a normal and a VIP look, including which
 * checkmark image the tab's Toggle shows when selected. The size helpers read the RectTransform
 * scaled by its local scale, so a caller can lay tabs out by their on-screen size.
 */
using EvleTra;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomTabButton : MonoBehaviour
{
    public Text RoomNameText;
    public Text UserCountText;
    public Image Seperator;
    /// <summary>
    /// Set only by SetRoomData; GetTitle and the display methods read it, so they need SetRoomData
    /// to have run first.
    /// </summary>
    private Room roomData;
    public Image Background;
    public GameObject VipBadge;
    public GameObject CheckMark;
    public GameObject CheckMarkVip;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public string GetTitle()
    {
        return roomData.Title;
    }

    public void HideSeperator()
    {
        Seperator.enabled = false;
    }

    private void DisplayRoomName()
    {
        RoomNameText.text = roomData.Title.ToUpperTR();
    }

    public void DisplayUserCount()
    {
        // A count of zero shows a fixed empty label instead of a number; any other count is
        // formatted and followed by a fixed suffix.
        UserCountText.text = roomData.UserCount == 0 ? "Boş" : roomData.UserCount.FormatTR() + " Oyuncu";
    }

    public void SetRoomData(Room roomData)
    {
        this.roomData = roomData;
        DisplayRoomName();
        DisplayUserCount();

        if (roomData.IsVip)
        {
            Background.color = Color.black;
            VipBadge.SetActive(true);
            // VIP tabs show the badge in place of the name, so the name text written just above is
            // cleared again.
            RoomNameText.text = string.Empty;
            // Moves the count's parent down to y -36 and the badge up to y 20, keeping each x, so
            // both fit the VIP layout.
            UserCountText.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(UserCountText.transform.parent.GetComponent<RectTransform>().anchoredPosition.x, -36f);
            VipBadge.GetComponent<RectTransform>().anchoredPosition = new Vector2(VipBadge.GetComponent<RectTransform>().anchoredPosition.x, 20f);
            CheckMark.SetActive(false);
            CheckMarkVip.SetActive(true);
            // Pointing the Toggle's graphic at the visible checkmark makes the selected state show
            // the image that matches this style.
            gameObject.GetComponent<Toggle>().graphic = CheckMarkVip.GetComponent<Image>();

        }
        else
        {
           Background.color = Color.white;
            VipBadge.SetActive(false);
            RoomNameText.gameObject.SetActive(true);
            CheckMark.SetActive(true);
            CheckMarkVip.SetActive(false);
            gameObject.GetComponent<Toggle>().graphic = CheckMark.GetComponent<Image>();
        }
    }

    public void SetWidth(float width)
    {
        RectTransform rt = GetComponent<RectTransform>();

        if (rt != null)
        {
            // Height comes from GetHeight, so with a scale of 1 and a height of 50 the height
            // stays 50 while only the width changes.
            rt.sizeDelta = new Vector2(width, GetHeight());
        }
    }

    public float GetHeight()
    {

        float height = 0.0f;

        RectTransform rt = GetComponent<RectTransform>();
        if (rt != null)
        {
            // Scaled size, e.g. height 50 at scale 1.5 gives 75; it stays 0 when there is no
            // RectTransform.
            height = rt.sizeDelta.y * rt.localScale.y;
        }

        return height;
    }

    public float GetWidth()
    {

        float width = 0.0f;

        RectTransform rt = GetComponent<RectTransform>();

        if (rt != null)
        {
            width = rt.sizeDelta.x * rt.localScale.x;
        }

        return width;
    }
}

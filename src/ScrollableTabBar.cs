/*
 * Builds the room tab bar and scrolls it to the current room. SetCurrentRoom must run before
 * SetData, which rebuilds every tab from a room array, turns on the current room's toggle and
 * works out a target scroll position; Update then moves the ScrollRect toward that target by a
 * fixed step per frame. Selecting a different tab plays a sound, posts an overlay notification and
 * asks the socket API to join that room by the id stored in the tab's name.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.BaseObjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using EvleTra;
using OKConstants;
using AudioType = OKConstants.AudioType;

public class ScrollableTabBar : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned once per room under ScrollContent.
    /// </summary>
    public RoomTabButton TabItemInstance;
    public GameObject ScrollContent;
    public ToggleGroup TabGroup;

    private List<RoomTabButton> buttons = new List<RoomTabButton>();
    /// <summary>
    /// -1 means no scroll target; Update only scrolls while this is set and focusSelectedItem is
    /// true.
    /// </summary>
    private int selectedIndex = -1;
    private bool focusSelectedItem = true;
    private float changeAmount = 0.95f;
    private Room currentRoom;
    private ScrollRect sr;
    private int totalItemCount;
    /// <summary>
    /// Per-frame step in normalized scroll units, one tenth of the distance at the time SetData
    /// ran, so the scroll takes about ten frames.
    /// </summary>
    private float initialPower;
    private float normalizePosition;
    /// <summary>
    /// Static, so shared by all instances: only the first SetData in the process jumps the bar to
    /// its right end and forces focus.
    /// </summary>
    private static bool hasScrolled = false;

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {
        if (sr != null && selectedIndex > -1 && focusSelectedItem)
        {
            if (normalizePosition > sr.horizontalNormalizedPosition)
            {
                sr.horizontalNormalizedPosition += initialPower;
                // Clamp to the target and clear both flags so scrolling stops and does not resume
                // until the next SetData.
                if (sr.horizontalNormalizedPosition >= normalizePosition)
                {
                    sr.horizontalNormalizedPosition = normalizePosition;
                    selectedIndex = -1;
                    focusSelectedItem = false;
                }

            }
            else if (normalizePosition < sr.horizontalNormalizedPosition)
            {
                sr.horizontalNormalizedPosition -= initialPower;
                if (sr.horizontalNormalizedPosition <= normalizePosition)
                {
                    sr.horizontalNormalizedPosition = normalizePosition;
                    selectedIndex = -1;
                    focusSelectedItem = false;
                }
            }
        }
    }

    public void SetCurrentRoom(Room currentRoom)
    {
        this.currentRoom = currentRoom;


    }

    public void TabChanged(RoomTabButton value)
    {
        AudioManager.Instance.PlaySound(AudioType.UIButton);

        Toggle t = value.GetComponent<Toggle>();

        // A toggle event also fires for the tab being switched off; only the tab turning on
        // continues.
        if (t != null && !t.isOn)
        {
            return;
        }

        if (currentRoom == null)
        {
            return;
        }

        // Tab names are "room" plus the room id (set in SetData), so "room12" gives 12.
        int newId = int.Parse(value.name.Replace("room", string.Empty));
        if (currentRoom.Id != newId)
        {
            // Clears the scroll target but keeps focus on, so the next SetData scrolls to the new
            // room.
            selectedIndex = -1;
            focusSelectedItem = true;

            Singleton<NotificationCenter>.Instance.PostNotification(this, NotificationType.ShowOverlay);
            Singleton<WSAPI>.Instance.JoinRoom(newId);
        }
    }

    public void SetData(Room[] rooms)
    {
        while (buttons.Count > 0)
        {
            Destroy(buttons[0].gameObject);
            buttons.RemoveAt(0);
        }

        totalItemCount = rooms.Length;
        RoomTabButton selectedButton = null;

        float totalWidth = 0;

        for (int i = 0; i < rooms.Length; i++)
        {

            RoomTabButton item=  Instantiate<RoomTabButton>(TabItemInstance, ScrollContent.transform, false);

            item.name = "room" + rooms[i].Id;
            item.SetRoomData(rooms[i]);
            

             if (i == rooms.Length - 1)
            {
                item.HideSeperator();
            }

            buttons.Add(item);

            Toggle toggle = item.GetComponent<Toggle>();
            if (toggle != null)
            {
                // isOn is set before the listener is added, so marking the current room does not
                // trigger TabChanged.
                if (rooms[i].Id == currentRoom.Id)
                {
                    toggle.isOn = true;
                    selectedButton = item;
                    selectedIndex = i;
                }

                toggle.onValueChanged.AddListener((bool value) =>
                {
                    this.TabChanged(item);
                });

            }

        }

        if (!hasScrolled)
        {
            sr = gameObject.GetComponentInChildren<ScrollRect>();
            sr.horizontalNormalizedPosition = 1;
            hasScrolled = true;
            focusSelectedItem = true;
        }

        if (focusSelectedItem)
        {

            sr = gameObject.GetComponentInChildren<ScrollRect>();
            // Example: index 2 of 10 rooms gives 0.2, while indexes 8 and 9 snap to 1, the right
            // end; from position 1 the step toward 0.2 is then 0.08.
            normalizePosition = (float)selectedIndex / (float)totalItemCount;

            if (selectedIndex >= totalItemCount - 2)
            {
                normalizePosition = 1f;
            }

            initialPower = (Mathf.Abs(normalizePosition - sr.horizontalNormalizedPosition) / 10);
        }

    }
}

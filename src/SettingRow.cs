/*
 * Turns a Slider into an on/off switch: clicking the row flips its value between 0 and 1 and
 * reports the new value through OnClick, which must be set first.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class SettingRow : MonoBehaviour, IPointerClickHandler
{
    public UnityEngine.UI.Slider ToggleButton;

    public Action<float> OnClick;

    public void OnPointerClick(PointerEventData eventData)
    {
       ToggleButton.value =  ToggleButton.value == 0 ? 1 : 0;
       OnClick.Invoke(ToggleButton.value);
    }

    public void SetData(bool isEnabled)
    {
        // Sets the value without calling OnClick.
        ToggleButton.value = isEnabled ? 1 : 0;
    }
}

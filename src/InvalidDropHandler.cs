/*
 * Reports any drop onto this object to OnCardDropFailed, with false, when a listener is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class InvalidDropHandler : MonoBehaviour, IDropHandler{

    public Action<bool> OnCardDropFailed;
    public void OnDrop(PointerEventData eventData)
    {
        if (OnCardDropFailed != null)
            OnCardDropFailed(false);
    }
}

/*
 * Contract for a dropdown row: it takes untyped data, an action and an index it can return, and
 * can hide its separator.
 */
using UnityEngine.Events;

public interface IDropdownItem {
    void SetData(object data);
    void HideSeperator();
    void SetAction(UnityAction action);
    void SetIndex(int index);
    int GetIndex();
}

/*
 * One row of a dropdown list. It shows a category title, can hide its separator, sends button
 * clicks to an action given by its owner, and keeps the index its owner assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;

public class DropDownItem : MonoBehaviour, IDropdownItem
{
    public Text Label;
    public Image Seperator;
    public Button SelectButton;
    public int Index;
    private void Start()
    {

    }

    private void Update()
    {
    }
    
    public void SetData(object data)
    {

        // The data must be an ItemCategory, or the cast throws. The Want category shows a fixed
        // label instead of its upper-cased title.
        ItemCategory item = (ItemCategory)data;
        Label.text = item.Type != OKConstants.ShopCategory.Want ? item.Title.ToUpperTR() : "TÜMÜ";
    }

    public void HideSeperator()
    {
        Seperator.gameObject.SetActive(false);
    }
    public void SetAction(UnityEngine.Events.UnityAction action)
    {
        SelectButton.onClick.AddListener(action);
    }
    public void SetIndex(int index)
    {
        Index = index;
    }
    public int GetIndex()
    {
        return Index;
    }
}

/*
 * Builds a dropdown from an array of categories and keeps track of the selected one. SetData
 * creates one item per entry, wires each item's click back to SelectItem with that item's index,
 * and selects entry 0. A click or ChangeSelectedItem updates the header label, and raises
 * OnChanged only when the index really changes. The item list sits in Container, which
 * ToggleContaier fades in or out. A mouse press outside the dropdown's rectangle closes the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EvleTra;

public class Dropdown : MonoBehaviour
{
    public Text Label;
    public GameObject Container, Content;
    public Button ShowContentButton;
    public GameObject DropdownItem;
    public int SelectedIndex;
    public object SelectedData;
    public UnityEngine.Events.UnityAction<int, object> OnChanged;
    /// <summary>
    /// Id of the running fade. It is cancelled before each toggle, so a show and a hide never run
    /// over each other.
    /// </summary>
    int tweenId;

    object[] data;

    private void Start()
    {
        Container.SetActive(false);
        ShowContentButton.onClick.AddListener(ToggleContaier);
    }

    public void SetData(object[] data)
    {
        this.data = data;
        for (int i = 0; i < data.Length; i++)
        {
            GameObject item = Instantiate(DropdownItem, Content.transform, false);
            IDropdownItem script = item.GetComponent<IDropdownItem>();
            script.SetIndex(i);
            script.SetAction(() =>
            {
                // The index is read from the item when the click happens, not from the loop
                // variable.
                SelectItem(script.GetIndex());
            });
            script.SetData(data[i]);

            // Only the last item hides its separator.
            if (i == data.Length - 1)
            {
                script.HideSeperator();
            }
        }

        // Needs at least one entry, because reading index 0 of an empty array throws. The first
        // selection is set without raising OnChanged.
        SelectedIndex = 0;
        SelectedData = (ItemCategory)data[SelectedIndex];
        UpdateUI();
    }


    void SelectItem(int index)
    {
        // Any pick closes the list, even picking the current item, which changes nothing else.
        ToggleContaier();
        if (index != SelectedIndex)
        {
            SelectedIndex = index;
            SelectedData = (ItemCategory)data[SelectedIndex];
            UpdateUI();
            if (OnChanged != null)
            {
                OnChanged(SelectedIndex, SelectedData);
            }
        }
    }

    /// <summary>
    /// Sets the selection from code. It works like a click but leaves the list open or closed as it
    /// is.
    /// </summary>
    public void ChangeSelectedItem(int index)
    {
        if (index != SelectedIndex)
        {
            SelectedIndex = index;
            SelectedData = (ItemCategory)data[SelectedIndex];
            UpdateUI();
            if (OnChanged != null)
            {
                OnChanged(SelectedIndex, SelectedData);
            }
        }
    }

    void UpdateUI()
    {
        ItemCategory item = (ItemCategory)SelectedData;
        Label.text = item.Type != OKConstants.ShopCategory.Want ? item.Title.ToUpperTR() : "HEDİYE LİSTESİ";
    }

    void Update()
    {
        // The check runs only while the list is shown, so presses on the header or the items don't
        // close it here.
        if (Input.GetMouseButtonDown(0) && Container.activeInHierarchy && !RectTransformUtility.RectangleContainsScreenPoint(gameObject.GetComponent<RectTransform>(), Input.mousePosition))
        {
            ToggleContaier();
        }
    }

    
    void ToggleContaier()
    {
        CanvasGroup cg = Container.GetComponent<CanvasGroup>();
        LeanTween.cancel(tweenId);
        if (!Container.activeInHierarchy)
        {
            cg.alpha = 0f;
            Container.SetActive(true);

            // The fade-in starts from alpha 0, set just above, and takes 0.4 s. The fade-out takes
            // 0.2 s and deactivates Container only once it finishes.
            tweenId = LeanTween.alphaCanvas(cg, 1f, 0.4f).id;
        }
        else
        {
            tweenId = LeanTween.alphaCanvas(cg, 0f, 0.2f)
                                .setOnComplete(()=> { 
                                    if (this == null || gameObject == null) return;
                                    Container.SetActive(false); 
                                })
                                .id;
        }
    }
}

/*
 * Fills one shop section: sets its header text and hands the section's products, the header and
 * the caller's action to ItemSectionItems, which builds the item rows.
 */
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemSectionContainer : MonoBehaviour
{
    private ItemSection itemSection;

    public Text itemsHeader;
    public ItemSectionItems items;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(ItemSection section, System.Action<string, bool> action)
    {
        itemSection = section;
        itemsHeader.text = section.Header;
        items.SetData(itemSection.Products, section.Header, action);
    }
}

/*
 * Builds one ShopItemsItem from itemPrefab under this object for each product, passing each one
 * the product, the section header and the shared action.
 */
using System.Collections.Generic;
using EvleTra;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemSectionItems : MonoBehaviour
{
    private List<ItemProduct> items;
    public GameObject itemPrefab;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(List<ItemProduct> data, string header, System.Action<string, bool> action)
    {
        items = data;
        // Existing children stay, so each call adds rows after the earlier ones.
        for (int i = 0; i < items.Count; i++)
        {
            GameObject item = Instantiate(itemPrefab, gameObject.transform, false);
            item.GetComponent<ShopItemsItem>().SetData(items[i], header, action);
        }
    }

}

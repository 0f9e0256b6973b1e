/*
 * Builds the items of a shop section by instantiating one prefab per product under this object and
 * giving each its product, the section header and the shared purchase callback.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopSectionItems : MonoBehaviour
{
    private List<Product> products;

    public GameObject shopItemPrefab;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(List<Product> data, string header, Action<string, bool> action)
    {
        products = data;
        for (int i = 0; i < products.Count; i++)
        {
            // Passing false as the third argument keeps the prefab's local layout values relative
            // to the new parent.
            GameObject go = Instantiate(shopItemPrefab, this.gameObject.transform, false);
            go.GetComponent<ShopItem>().SetData(products[i], header, action);
        }
    }
}

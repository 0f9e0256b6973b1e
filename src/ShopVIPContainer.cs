/*
 * Fills a list of VIP offers: SetData instantiates one VIP item prefab per product under the
 * content object and gives each item its product and the purchase callback.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ShopVIPContainer : MonoBehaviour
{
    private List<VIPProduct> vipProducts;

    public GameObject shopVIPPrefab;

    public GameObject content;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(List<VIPProduct> data, Action<string, bool> action)
    {
        vipProducts = data;
        for (int i = 0; i < vipProducts.Count; i++)
        {
            // Items are parented to the content object, not to this one, and keep the prefab's
            // local layout.
            GameObject go = Instantiate(shopVIPPrefab, content.transform, false);
            go.GetComponent<ShopVIPItem>().SetData(data[i], action);
        }
    }
}

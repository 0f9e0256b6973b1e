/*
 * Fills one shop section: SetData stores the section, writes its header into the header
 * component's text, and hands its products, header and purchase callback to the items component.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopSectionContainer : MonoBehaviour
{
    private ShopSection shopSection;

    public ShopSectionHeader shopHeader;

    public ShopSectionItems shopItems;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(ShopSection section, Action<string, bool> action)
    {
        this.shopSection = section;
        shopHeader.headerText.text = section.Header;
        shopItems.SetData(shopSection.Products, section.Header, action);

    }
}

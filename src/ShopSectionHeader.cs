using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only the header label; ShopSectionContainer writes its text.
/// </summary>
public class ShopSectionHeader : MonoBehaviour
{
    public Text headerText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

/*
 * Holds a timer label and a sale label; the lifecycle hooks and ShowPopUp do nothing.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

public class SaleButtonPanel : MonoBehaviour 
{
    public Text timerLabel;
    public Text saleLabel;

	void Start () 
    {
	}
	void Update () 
    {
	}

    public void ShowPopUp()
    {
        
    }
}

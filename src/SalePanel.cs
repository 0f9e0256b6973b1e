/*
 * Holds the text labels and three package images of a sale panel; Start, Update, BuyPackage and
 * ClosePanel have empty bodies, so it only carries Inspector references.
 */
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;


public class SalePanel : MonoBehaviour 
{
    public Text timerLabel;
    public Text saleLabel;
    public Text PrizeLabel;

    public Text Label1;
    public Text Label2;
    public Text Label3;

    public Image PackageImage1;
    public Image PackageImage2;
    public Image PackageImage3;

	void Start () 
    {
        
	}
	
	void Update () 
    {
	
	}

    public void BuyPackage()
    {
    }

    public void ClosePanel()
    {
    }
}

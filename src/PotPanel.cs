using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pot picture in PotOpenPanel, one sprite per pot level like PotDetail's icons.
/// </summary>
public class PotPanel : MonoBehaviour
{
    public Image PotImage;

    public void SetData(OKConstants.PotType type)
    {
        string spriteName;
        switch (type)
        {
            case OKConstants.PotType.L2:
                spriteName = "pot_02";
                break;
            case OKConstants.PotType.L3:
                spriteName = "pot_03";
                break;
            default:
                spriteName = "pot_01";
                break;
        }

        PotImage.sprite = Resources.Load<Sprite>(spriteName);
        PotImage.SetNativeSize();
    }
}

using EvleTra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A seat avatar on a table card in the rooms scene: the seated player's picture and name.
/// </summary>
public class PlayerProfile : MonoBehaviour
{
    public TELSAREXAvatarLoader Avatar;
    public Text NameText;

    /// <summary>
    /// Shows the seat, since TablePanel hides every seat before filling the taken ones.
    /// </summary>
    public void SetData(Profile profile)
    {
        gameObject.SetActive(true);
        Avatar.SetAvatar(profile);
        NameText.text = profile.Name.ToUpperTR().Truncate(10);
    }

    public void ClearUI()
    {
        Avatar.SetAvatar(null);
        NameText.text = string.Empty;
    }
}

/*
 * Shows the avatar and upper-cased name of the profile passed to SetData.
 */
using UnityEngine;
using EvleTra;
using UnityEngine.UI;

public class LastPot : MonoBehaviour
{
    public TELSAREXAvatarLoader Avatar;
    public Text Name;

    public void SetData(Profile breaker)
    {
        Avatar.SetAvatar(breaker);
        Name.text = breaker.Name.ToUpperTR();
    }
}

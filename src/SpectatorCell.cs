/*
 * Fills one spectator row from a profile: the avatar, formatted coins, and the name upper-cased
 * and cut to 18 characters. The name gets a distinct color when the profile is the local player's.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinovio;
using Assets.Scripts.BaseObjects;
using EvleTra;

public class SpectatorCell : MonoBehaviour {
	public TELSAREXAvatarLoader Avatar;
	public Text CoinText;
	public Text NameText;

	private void Start() {
	}

	public void SetData(Profile profile) {
        Avatar.SetAvatar(profile);
        CoinText.text = profile.Coin.FormatTR();
		NameText.text = profile.Name.ToUpperTR().Truncate(18);
        NameText.color = profile.Id == ProfileViewModel.Instance.MyProfile.Id ? "#bafe00ff".ToColor() : "#fefefeff".ToColor();
	}


}

/*
 * Shows the local player's name, level, XP progress bar, avatar and VIP badge, all read from the
 * profile held by ProfileViewModel. Awake measures the XP bar's full width and subscribes to
 * profile and avatar change notifications. Start hides the XP text and fills the panel once, and
 * each ProfileChanged notification fills it again. The first XP update sets the bar width
 * directly, and later ones animate it.
 */
using UnityEngine;

using UnityEngine.UI;
using OKConstants;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
	public class LevelPanel : TELSAREXBaseMonoBehaviour
	{
		public Text UsernameText;
		// for animation
		public GameObject XPBar;
		/// <summary>
		/// Full width of the XP bar, measured once in Awake. The value -1 means not yet measured,
		/// and every new bar width is this value times the XP ratio.
		/// </summary>
		private float XPBarMaxWidth = -1;
		public Text XPStatusText;

		public Text LevelText;

		public TELSAREXAvatarLoader AvatarLoader;
		public Image VIPBadge;

		void Start()
		{
			base.Start();

			XPStatusText.gameObject.SetActive(false);

			UpdateProfile();
		}

		private void UpdateProfile()
		{
			UpdateUsername(ProfileViewModel.Instance.MyProfile.Name);
			UpdateXP(ProfileViewModel.Instance.MyProfile.LevelCompXP, ProfileViewModel.Instance.MyProfile.LevelTargetXP);
			UpdateLevel(ProfileViewModel.Instance.MyProfile.Level);

			AvatarLoader.SetAvatar(ProfileViewModel.Instance.MyProfile, true);
			VIPBadge.gameObject.SetActive(Singleton<ProfileViewModel>.Instance.MyProfile.isVip);
			VIPBadge.raycastTarget = false;
		}

		private void Awake()
		{
			if (XPBarMaxWidth < 0)
				XPBarMaxWidth = XPBar.GetWidth();

			subscribeToNotificationWithSelector(NotificationType.ProfileChanged, ProfileChanged);
			subscribeToNotificationWithSelector(NotificationType.AvatarChanged, AvatarChanged);
		}

		void AvatarChanged(Notification notification)
		{
			// The URL from the notification is written into the shared profile before reloading.
			// The preset flag then gets past SetAvatar's same-profile check, and LoadImg requests
			// the image because the URL differs from the last one it loaded.
			ProfileViewModel.Instance.MyProfile.AvatarURL = ((SetAvatarResult)notification.Data).url;
			AvatarLoader.SetAvatar(ProfileViewModel.Instance.MyProfile, false, true);
		}

		private void ProfileChanged(Notification notification)
		{
			UpdateProfile();
		}

		private string username;
		private void UpdateUsername(string username)
		{
			this.username = username;
			UsernameText.text = this.username.ToUpperTR();
		}

		private void UpdateXP(int xp, int targetXP)
		{
			// The bar is skipped only when neither XP nor the target has changed. A targetXP of 0
			// would give an infinite or NaN ratio.
			if (xp == this.xp && targetXP == this.targetXP) return;

			this.xp = xp;
			this.targetXP = targetXP;

			XPStatusText.text = this.xp.FormatTR() + "/" + this.targetXP.FormatTR();

			// animate the amount of xp
			float ratio = (float)this.xp / (float)this.targetXP;
			// Example: 250 XP out of 1000 with a 400-unit full width gives a ratio of 0.25 and a
			// 100-unit bar.
			float xpBarNewWidth = XPBarMaxWidth * ratio;

			// The first call snaps the bar to its width because there is nothing to animate from.
			// Each later change tweens the width over one second, dips the bar's alpha to 0.5 and
			// back, and pulses the whole panel to 1.05 scale and back once.
			if (canAnimateXPBar)
			{
				RectTransform xpBarRT = XPBar.GetComponent<RectTransform>();

				LeanTween.size(xpBarRT, new Vector2(xpBarNewWidth, xpBarRT.sizeDelta.y), 1f).setEase(LeanTweenType.easeOutBack);
				LeanTween.alpha(xpBarRT, 0.5f, 0.2f);
				LeanTween.alpha(xpBarRT, 1f, 0.2f).setDelay(0.2f);
				LeanTween.scale(gameObject, new Vector2(1.05f, 1.05f), 0.4f).setLoopPingPong(1);
			}
			else
			{
				XPBar.SetWidth(xpBarNewWidth);
				canAnimateXPBar = true;
			}
		}
		/// <summary>
		/// These start at -1, so the first UpdateXP call runs unless both of its arguments are -1.
		/// </summary>
		private int xp = -1;
		private int targetXP = -1;

		private bool canAnimateXPBar = false;

		private int level;
		private void UpdateLevel(int level)
		{
			this.level = level;
			LevelText.text = this.level.FormatTR();
		}
	}
}

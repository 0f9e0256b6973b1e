/*
 * Keeps a pot panel in step with the player's profile. Start subscribes to profile-change
 * notifications and applies the current profile once, so the panel is right before any
 * notification arrives. Each update shows either the buy button or the open-pot button depending
 * on the pot item count, shifts the panel sideways, and writes the formatted count. The two public
 * methods are button handlers that instantiate a shop panel or a profile panel from Resources
 * under a canvas.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using Assets.Scripts.BaseObjects;
using Facebook.Unity;
using EvleTra;
using UnityEngine;
using UnityEngine.UI;

namespace EvleTra
{
    public class OKPotPanel : TELSAREXBaseMonoBehaviour
    {
        public Text PotText;
        public Button BuyButton;
        public Button OpenPotButton;

        private void Start()
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
            // Passing null works because ProfileChanged ignores its argument and reads the profile
            // singleton directly.
            ProfileChanged(null);
        }

        //*****************************************************************************************************************
        #region Notifications

        void ProfileChanged(Notification n)
        {
            int potItems = Singleton<ProfileViewModel>.Instance.MyProfile.PotItems;
            // Zero or negative counts take the buy branch, so opening the pot is offered only for
            // a positive count.
            if (potItems > 0)
            {
                BuyButton.gameObject.SetActive(false);
                OpenPotButton.gameObject.SetActive(true);
                RectTransform rectTransform = this.GetComponent<RectTransform>();
                // Only x changes and y keeps its current value; x is 322 here and 290 in the other
                // branch, so switching modes moves the panel 32 units.
                rectTransform.anchoredPosition = new Vector2(322, rectTransform.anchoredPosition.y);
            }
            else
            {
                BuyButton.gameObject.SetActive(true);
                OpenPotButton.gameObject.SetActive(false);
                RectTransform rectTransform = this.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = new Vector2(290, rectTransform.anchoredPosition.y);
            }
            PotText.text = potItems.FormatTR();
        }

        #endregion

        //*****************************************************************************************************************
        #region Public Methods

        public void buyGold()
        {
            Instantiate(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
        }

        public void openPot()
        {
            // Finds the canvas by type, unlike buyGold, which finds the object named Canvas.
            Canvas mainView = (Canvas)GameObject.FindObjectOfType(typeof(Canvas));
            string address = "ProfilPanel";
            // VIP profiles load a different prefab path, and both prefabs must carry a ProfilPanel
            // component.
            if (Singleton<ProfileViewModel>.Instance.MyProfile.isVip)
            {
                address = "ProfilPanelVip";
            }
            ProfilPanel p = Instantiate(Resources.Load<ProfilPanel>(address));
            p.SetData(Singleton<ProfileViewModel>.Instance.MyProfile.Id);
            p.transform.SetParent(mainView.transform, false);
        }
        #endregion
    }
}

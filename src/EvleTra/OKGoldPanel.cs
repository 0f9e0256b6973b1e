/*
 * Shows the profile's coin count and animates changes by counting the displayed number toward the
 * new value over many frames. Start records the text colour, subscribes to profile-change
 * notifications and calls ProfileChanged once to seed previousGold and allow animation. Update
 * then polls the profile each frame; when the values differ it chooses a signed step, tints the
 * text, steps the shown value while scaling the text, and on reaching the target tweens colour and
 * scale back. Every tween id goes into a list that Destroy cancels.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
using Assets.Scripts.BaseObjects;
using System.Collections.Generic;

namespace EvleTra
{
    public class OKGoldPanel : TELSAREXBaseMonoBehaviour
    {
        public Text GoldText;

        int gold;
        /// <summary>
        /// Ids of each tween started here; Destroy cancels them, and nothing removes entries.
        /// </summary>
        List<int> tweens = new List<int>();
        /// <summary>
        /// Stays false until ProfileChanged has seeded previousGold; Update skips all work until
        /// then.
        /// </summary>
        bool canAnimate = false;
        /// <summary>
        /// Signed step per frame; zero means idle, so the next mismatch computes a new step and
        /// tint.
        /// </summary>
        int incAmount = 0;
        /// <summary>
        /// Displayed value during a count; starting at -1 marks it as not yet seeded.
        /// </summary>
        int previousGold = -1;
        UnityEngine.Color defaultTextColor;
        UnityEngine.Color redColor;

        void Start()
        {
            defaultTextColor = GoldText.color;
            // Red tint for decreases; increases tint green.
            ColorUtility.TryParseHtmlString("#e94a49ff", out this.redColor);

            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
            ProfileChanged(null);
        }

        void Update()
        {
            if (canAnimate && previousGold != ProfileViewModel.Instance.MyProfile.Coin)
            {
                var tweenSpeed = 0.0018f;

                if (incAmount == 0)
                {
                    int val = 0;
                    int sign = 1;
                    
                    if (previousGold > ProfileViewModel.Instance.MyProfile.Coin)
                    {
                        val = previousGold - ProfileViewModel.Instance.MyProfile.Coin;
                        sign = -1;
                    }
                    else if (previousGold < ProfileViewModel.Instance.MyProfile.Coin)
                    {
                        val = ProfileViewModel.Instance.MyProfile.Coin - previousGold;
                        sign = 1;
                    }

                    // Step is the gap over 100, rounded up and signed: from 500 down to 420 the
                    // gap is 80, ceil(0.8) = 1, so the count drops by 1 a frame for 80 frames.
                    incAmount = Mathf.CeilToInt(val / 100.0f) * sign;

                    tweens.Add(LeanTween.colorText(GoldText.gameObject.GetComponent<RectTransform>(), incAmount > 0 ? UnityEngine.Color.green : redColor, 0.5f).id);
                }
                
                previousGold += incAmount;

                // Text shrinks toward 0.5 while decreasing and grows toward 1.5 while increasing,
                // tweenSpeed per frame, with the limit checked before each step.
                if (incAmount < 0)
                {
                    if (GoldText.gameObject.transform.localScale.x > .5f)
                    {
                        GoldText.gameObject.transform.localScale -= new Vector3(tweenSpeed, tweenSpeed, 0);
                    }
                }
                else
                {
                    if (GoldText.gameObject.transform.localScale.x < 1.5f)
                    {
                        GoldText.gameObject.transform.localScale += new Vector3(tweenSpeed, tweenSpeed, 0);
                    }
                }

                if (previousGold < 0)
                {
                    // Held at zero; the finished check below snaps to the profile coin value.
                    previousGold = 0;
                }

                // Steps can pass the target, so the test is inclusive and the finished branch
                // snaps to the profile value; a profile change against the running direction also
                // ends the count here.
                bool finished = false;
                if (incAmount > 0)
                {
                    if (previousGold >= ProfileViewModel.Instance.MyProfile.Coin)
                    {
                        finished = true;
                    }
                }
                else if (incAmount < 0)
                {
                    if (previousGold <= ProfileViewModel.Instance.MyProfile.Coin)
                    {
                        finished = true;
                    }
                }

                if (finished)
                {
                    previousGold = ProfileViewModel.Instance.MyProfile.Coin;
                    incAmount = 0;
                    tweens.Add(LeanTween.colorText(GoldText.gameObject.GetComponent<RectTransform>(), defaultTextColor, 0.5f).id);
                    tweens.Add(LeanTween.scale(GoldText.gameObject, new Vector2(1f, 1f), 0.5f).setEase(LeanTweenType.easeOutBack).id);
                }

                GoldText.text = previousGold.FormatTR();
            }
        }

        void ProfileChanged(Notification n)
        {
            // Only the first call does anything because canAnimate then stays true. On that call
            // previousGold is still -1, so any coin value of 0 or more plays the increase sound.
            if (!canAnimate)
            {
                gold = ProfileViewModel.Instance.MyProfile.Coin;

                if (previousGold < gold)
                {
                    AudioManager.Instance.PlaySound(OKConstants.AudioType.CoinIncrease);
                }
                else if (previousGold > gold)
                {
                    AudioManager.Instance.PlaySound(OKConstants.AudioType.CoinDecrase);
                }

                previousGold = gold;
                GoldText.text = gold.FormatTR();
                canAnimate = true;
            }
        }

        public void buyGold()
        {
            // Creates the ShopPanel prefab from Resources under the object named Canvas with its
            // own local layout.
            Instantiate(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
        }

        void Destroy()
        {
            // Cancels each stored tween id.
            for(int i = 0; i < tweens.Count; i++)
            {
                LeanTween.cancel(tweens[i]);
            }
        }
    }
}

/*
 * Shows the profile's gem count and, when that count changes, counts the shown number toward the
 * new value a step per frame instead of jumping. Start records the text colour, subscribes to
 * profile-change notifications and calls ProfileChanged once. That call seeds previousGem and
 * enables animation. From then on, Update compares previousGem with the profile value every frame.
 * It picks a step, tints and scales the text while counting, and tweens colour and scale back once
 * the target is reached. Every tween id is stored so Destroy can cancel them.
 */
using UnityEngine;
using UnityEngine.UI;
using EvleTra;
using Assets.Scripts.BaseObjects;
using System.Collections.Generic;

namespace EvleTra
{
    public class OKGemPanel : TELSAREXBaseMonoBehaviour
    {
        public Text GemText;

        int gem;
        /// <summary>
        /// Ids of each tween started by this panel, kept for Destroy; entries are only added, never
        /// removed.
        /// </summary>
        List<int> tweens = new List<int>();
        /// <summary>
        /// False until the first ProfileChanged call has seeded previousGem, so Update does nothing
        /// before then.
        /// </summary>
        bool canAnimate = false;
        /// <summary>
        /// Signed per-frame step of the running count; zero means no count is running, so the next
        /// difference picks a fresh step and tint.
        /// </summary>
        int incAmount = 0;
        /// <summary>
        /// The value currently displayed, which trails the profile value during a count.
        /// </summary>
        int previousGem = -1;
        UnityEngine.Color defaultTextColor;
        UnityEngine.Color redColor;

        void Start()
        {
            defaultTextColor = GemText.color;
            // Tint used while counting down; counting up uses green instead.
            ColorUtility.TryParseHtmlString("#e94a49ff", out this.redColor);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
            // Called directly so the panel shows the current value without waiting for a
            // notification.
            ProfileChanged(null);
        }

        void Update()
        {
            if (canAnimate && previousGem != ProfileViewModel.Instance.MyProfile.Gem)
            {
                var tweenSpeed = 0.0018f;

                if (incAmount == 0)
                {
                    int val = 0;
                    int sign = 1;

                    if (previousGem > ProfileViewModel.Instance.MyProfile.Gem)
                    {
                        val = previousGem - ProfileViewModel.Instance.MyProfile.Gem;
                        sign = -1;
                    }
                    else if (previousGem < ProfileViewModel.Instance.MyProfile.Gem)
                    {
                        val = ProfileViewModel.Instance.MyProfile.Gem - previousGem;
                        sign = 1;
                    }

                    // The step is a hundredth of the gap rounded up, so it is at least 1 and a
                    // count takes about 100 frames: from 1000 to 1250 the gap is 250 and the step
                    // is ceil(2.5) = 3.
                    incAmount = Mathf.CeilToInt(val / 100.0f) * sign;

                    tweens.Add(LeanTween.colorText(GemText.gameObject.GetComponent<RectTransform>(), incAmount > 0 ? UnityEngine.Color.green : redColor, 0.5f).id);


                }

                previousGem += incAmount;

                // Shrinks the text while counting down and grows it while counting up by
                // tweenSpeed per frame, checking the 0.5 and 1.5 limits before each step.
                if (incAmount < 0)
                {
                    if (GemText.gameObject.transform.localScale.x > .5f)
                    {
                        GemText.gameObject.transform.localScale -= new Vector3(tweenSpeed, tweenSpeed, 0);
                    }
                }
                else
                {
                    if (GemText.gameObject.transform.localScale.x < 1.5f)
                    {
                        GemText.gameObject.transform.localScale += new Vector3(tweenSpeed, tweenSpeed, 0);
                    }
                }

                if (previousGem < 0)
                {
                    // Held at zero; the finished check below snaps to the profile gem value.
                    previousGem = 0;
                }

                // The step can overshoot (1000 + 84 × 3 = 1252 against 1250), so the test uses >=
                // or <= and the branch below snaps to the exact value; if the profile moves the
                // other way mid-count, this test ends the count at once.
                bool finished = false;
                if (incAmount > 0)
                {
                    if (previousGem >= ProfileViewModel.Instance.MyProfile.Gem)
                    {
                        finished = true;
                    }
                }
                else if (incAmount < 0)
                {
                    if (previousGem <= ProfileViewModel.Instance.MyProfile.Gem)
                    {
                        finished = true;
                    }
                }

                if (finished)
                {
                    previousGem = ProfileViewModel.Instance.MyProfile.Gem;
                    incAmount = 0;
                    tweens.Add(LeanTween.colorText(GemText.gameObject.GetComponent<RectTransform>(), defaultTextColor, 0.5f).id);
                    tweens.Add(LeanTween.scale(GemText.gameObject, new Vector2(1f, 1f), 0.5f).setEase(LeanTweenType.easeOutBack).id);
                }

                GemText.text = previousGem.FormatTR();
            }

        }

        void ProfileChanged(Notification n)
        {
            // Only the first call acts, since canAnimate stays true; later changes reach the label
            // through Update polling the profile.
            if (!canAnimate)
            {
                gem = ProfileViewModel.Instance.MyProfile.Gem;
                GemText.text = gem.FormatTR();
                previousGem = gem;
                if (previousGem < gem)
                {
                    AudioManager.Instance.PlaySound(OKConstants.AudioType.GemIncrease);
                }
                else if (previousGem > gem)
                {
                    AudioManager.Instance.PlaySound(OKConstants.AudioType.GemDecrase);
                }
                canAnimate = true;
            }
        }

        public void buyGem()
        {
            AudioManager.Instance.PlaySound(OKConstants.AudioType.UIButton);
            // Opens the shop by creating the ShopPanel prefab from Resources under the object
            // named Canvas, keeping the prefab's local layout.
            Instantiate(Resources.Load<ShopPanel>("ShopPanel"), GameObject.Find("Canvas").transform, false);
        }

        void Destroy()
        {
            // Cancels every tween id recorded by this panel.
            for (int i = 0; i < tweens.Count; i++)
            {
                LeanTween.cancel(tweens[i]);
            }
        }
    }
}

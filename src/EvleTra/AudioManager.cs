/*
 * Plays one-shot sound effects chosen by an audio type. Instance loads an AudioManager prefab from
 * Resources on first access, instantiates it and keeps it across scene loads, so the clip arrays
 * used are the ones assigned on that prefab; this code never fills them. PlaySound returns at once
 * when sound is turned off in settings, otherwise it maps the type to one clip array, picks a
 * random clip from it and plays that clip at the world origin.
 */
using UnityEngine;
using System;
using Assets.Scripts.BaseObjects;

namespace EvleTra
{
    public class AudioManager : Singleton<AudioManager>
    {
        /// <summary>
        /// Cache behind the Instance property below; code that goes through AudioManager.Instance
        /// gets this object, not whatever instance the Singleton base keeps.
        /// </summary>
        private static AudioManager instance;

        /// <summary>
        /// Private so no other code can create the manager with new; the only copy comes from the
        /// prefab loaded in Instance.
        /// </summary>
        private AudioManager() { }

        /// <summary>
        /// Each array holds the variants for one audio type and PlaySound picks one at random, so
        /// an array must hold at least one clip before its type is played: an empty or unassigned
        /// array makes PlaySound throw.
        /// </summary>
        public AudioClip[] ThrowCardSounds;
        public AudioClip[] GetCardSounds;
        /// <summary>
        /// PutToDeckSounds and SlideCardSounds both serve AudioCardToDeck; the data argument of
        /// PlaySound chooses between them.
        /// </summary>
        public AudioClip[] PutToDeckSounds;
        public AudioClip[] SlideCardSounds;
        public AudioClip[] EndGame;
        public AudioClip[] PotBrokenSounds;
        public AudioClip[] PotLevel1Sounds;
        public AudioClip[] PotLevel2Sounds;
        public AudioClip[] PotLevel3Sounds;
        public AudioClip[] ChatSounds;
        public AudioClip[] DoubleGameSounds;
        public AudioClip[] TimerCountDownSounds;
        public AudioClip[] LoseGameSounds;
        public AudioClip[] WonGameSounds;
        public AudioClip[] WonGameWithPotSounds;
        public AudioClip[] FinishGameWithJokerSounds;
        public AudioClip[] GiftRecieveSounds;
        public AudioClip[] DailiyBonusPopupSounds;
        public AudioClip[] DiscountPopupSounds;
        public AudioClip[] LevelUpSounds;
        public AudioClip[] ProfileScrollSounds;
        public AudioClip[] UpgradeCueSounds;
        public AudioClip[] UpgradeCardSounds;
        public AudioClip[] WearItemSounds;
        public AudioClip[] NotEnoughCoinSounds;
        public AudioClip[] IAPSuccessSounds;
        public AudioClip[] ShopScrollSounds;
        public AudioClip[] UIButtonSounds;
        public AudioClip[] GemIncreaseSounds;
        public AudioClip[] GemDecraseSounds;
        public AudioClip[] SuccessSounds;
        public AudioClip[] ErrorSounds;
        public AudioClip[] ScreenFadeInSounds;
        public AudioClip[] ScreenFadeOutSounds;
        public AudioClip[] CoinIncreaseSounds;
        public AudioClip[] CoinDecraseSounds;
        public AudioClip[] GeneralPopupSounds;
        public AudioClip[] PopupCloseSounds;
        public AudioClip[] NewPlayerJoinSounds;
        public AudioClip[] InfoMessageSounds;
        public AudioClip[] PositiveMessageSounds;
        public AudioClip[] NegativeMessageSounds;
        public AudioClip[] JugBrokenSounds;
        public AudioClip[] CruseBrokenSounds;
        public AudioClip[] LeagueWinnerSounds;


        /// <summary>
        /// Lazily creates the manager the first time it is read; later reads return the cached
        /// object.
        /// </summary>
        public static AudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Resources.Load looks up the prefab by the name AudioManager in a Resources
                    // folder, and Instantiate makes a scene copy of it. If the prefab cannot be
                    // found, Instantiate receives null and throws.
                    AudioManager proto = Instantiate(Resources.Load<AudioManager>("AudioManager"));
                    instance = proto.GetComponent<AudioManager>();
                    // Keeps the copy alive through scene loads, so the cached reference stays
                    // valid after a scene change.
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        public void Destroy()
        {

        }

        /// <summary>
        /// Empty body; calling it through Instance still creates and loads the manager as a side
        /// effect.
        /// </summary>
        public void WakeUp()
        {
        }

        /// <summary>
        /// data matters only for AudioCardToDeck, where 0 selects the put-to-deck clips and any
        /// other value selects the slide clips; every other type ignores it.
        /// </summary>
        public void PlaySound(OKConstants.AudioType type, int data = 0)
        {
            // Checked first, so neither the lookup nor the random pick happens while sound is off.
            if (!SettingsManager.Instance.IsSoundEnabled)
                return;
        
            AudioClip[] audios;
            switch (type)
            {
                // Each case only selects an array; the random pick and playback happen once, after
                // the switch.
                case OKConstants.AudioType.AudioCardDrawn:
                {
                    audios = GetCardSounds;
                    break;
                }
                case OKConstants.AudioType.AudioCardThrown:
                {
                    audios = ThrowCardSounds;
                    break;
                }
                case OKConstants.AudioType.AudioCardToDeck:
                {
                    // Example: PlaySound(AudioCardToDeck) uses the default 0 and plays a
                    // put-to-deck clip, while PlaySound(AudioCardToDeck, 1) plays a slide clip.
                    if (data == 0)
                        audios = PutToDeckSounds;
                    else
                        audios = SlideCardSounds;
                    break;
                }
                case OKConstants.AudioType.AudioEndGame:
                {
                    audios = EndGame;
                    break;
                }
                case OKConstants.AudioType.PotBroken:
                {
                    audios = PotBrokenSounds;
                    break;
                }
                case OKConstants.AudioType.PotLevel1:
                {
                    audios = PotLevel1Sounds;
                    break;
                }
                case OKConstants.AudioType.PotLevel2:
                {
                    audios = PotLevel2Sounds;
                    break;
                }
                case OKConstants.AudioType.PotLevel3:
                {
                    audios = PotLevel3Sounds;
                    break;
                }
                case OKConstants.AudioType.ChatMessage:
                {
                    audios = ChatSounds;
                    break;
                }
                case OKConstants.AudioType.DoubleGame:
                {
                    audios = DoubleGameSounds;
                    break;
                }
                case OKConstants.AudioType.TimerCountDown:
                {
                    audios = TimerCountDownSounds;
                    break;
                }
                case OKConstants.AudioType.LoseGame:
                {
                    audios = LoseGameSounds;
                    break;
                }
                case OKConstants.AudioType.WonGame:
                {
                    audios = WonGameSounds;
                    break;
                }
                case OKConstants.AudioType.WonGameWithPot:
                {
                    audios = WonGameWithPotSounds;
                    break;
                }
                case OKConstants.AudioType.FimishGameWithJoker:
                {
                    audios = FinishGameWithJokerSounds;
                    break;
                }
                case OKConstants.AudioType.GiftRecieve:
                {
                    audios = GiftRecieveSounds;
                    break;
                }
                case OKConstants.AudioType.DailyBonusPopup:
                {
                    audios = DailiyBonusPopupSounds;
                    break;
                }
                case OKConstants.AudioType.DiscountPopup:
                {
                    audios = DiscountPopupSounds;
                    break;
                }
                case OKConstants.AudioType.LevelUp:
                {
                    audios = LevelUpSounds;
                    break;
                }
                case OKConstants.AudioType.ProfileScrollSound:
                {
                    audios = ProfileScrollSounds;
                    break;
                }
                case OKConstants.AudioType.UpgradeCue:
                {
                    audios = UpgradeCueSounds;
                    break;
                }
                case OKConstants.AudioType.UpgradeCard:
                {
                    audios = UpgradeCardSounds;
                    break;
                }
                case OKConstants.AudioType.WearItem:
                {
                    audios = WearItemSounds;
                    break;
                }
                case OKConstants.AudioType.NotEnoughCoin:
                {
                    audios = NotEnoughCoinSounds;
                    break;
                }
                case OKConstants.AudioType.IAPSuccess:
                {
                    audios = IAPSuccessSounds;
                    break;
                }
                case OKConstants.AudioType.ShopScroll:
                {
                    audios = ShopScrollSounds;
                    break;
                }
                case OKConstants.AudioType.UIButton:
                {
                    audios = UIButtonSounds;
                    break;
                }
                case OKConstants.AudioType.GemIncrease:
                {
                    audios = GemIncreaseSounds;
                    break;
                }
                case OKConstants.AudioType.GemDecrase:
                {
                    audios = GemDecraseSounds;
                    break;
                }
                case OKConstants.AudioType.Success:
                {
                    audios = SuccessSounds;
                    break;
                }
                case OKConstants.AudioType.Error:
                {
                    audios = ErrorSounds;
                    break;
                }
                case OKConstants.AudioType.ScreenFadeIn:
                {
                    audios = ScreenFadeInSounds;
                    break;
                }
                case OKConstants.AudioType.ScreenFadeOut:
                {
                    audios = ScreenFadeOutSounds;
                    break;
                }
                case OKConstants.AudioType.CoinIncrease:
                {
                    audios = CoinIncreaseSounds;
                    break;
                }
                case OKConstants.AudioType.CoinDecrase:
                {
                    audios = CoinDecraseSounds;
                    break;
                }
                case OKConstants.AudioType.GeneralPopup:
                {
                    audios = GeneralPopupSounds;
                    break;
                }
                case OKConstants.AudioType.PopupClose:
                {
                    audios = PopupCloseSounds;
                    break;
                }
                case OKConstants.AudioType.NewPlayerJoin:
                {
                    audios = NewPlayerJoinSounds;
                    break;
                }
                case OKConstants.AudioType.InfoMessage:
                {
                    audios = InfoMessageSounds;
                    break;
                }
                case OKConstants.AudioType.PositiveMessage:
                {
                    audios = PositiveMessageSounds;
                    break;
                }
                case OKConstants.AudioType.NegativeMessage:
                {
                    audios = NegativeMessageSounds;
                    break;
                }
                case OKConstants.AudioType.JugBroken:
                {
                    audios = JugBrokenSounds;
                    break;
                }
                case OKConstants.AudioType.CruseBroken:
                {
                    audios = CruseBrokenSounds;
                    break;
                }
                case OKConstants.AudioType.LeagueWinner:
                {
                    audios = LeagueWinnerSounds;
                    break;
                }
                // An audio type without a case here throws, so adding a value to the enum needs a
                // matching case and clip array.
                default: throw new ArgumentOutOfRangeException("AudioType");
            }
        
            // The integer overload excludes the upper bound, so with 3 clips the index is 0, 1 or
            // 2. With an empty array it returns 0 and the indexing below throws.
            int random = UnityEngine.Random.Range(0, audios.Length);
        
      
            // PlayClipAtPoint creates a temporary audio source at the origin and removes it when
            // the clip ends, so several sounds can overlap and none can be stopped from this
            // class.
            AudioSource.PlayClipAtPoint(audios[random], Vector3.zero);
        }
    }
}

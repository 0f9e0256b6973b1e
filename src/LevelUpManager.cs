/*
 * Shows a level-up panel when the player's level rises. WakeUp takes the current level as the
 * baseline and subscribes to profile changes; each rise starts TryDisplayingLevelUp, which retries
 * every second while shop data is missing, no Canvas exists or GameScene is active. When the shop
 * gives an unlocked item image address, the panel is built only after that image load ends.
 */
using Assets.Scripts.BaseObjects;
using UnityEngine;

public class LevelUpManager : Singleton<LevelUpManager>
{
    int CurrentLevel = 0;
    bool IsInitialized = false;
    /// <summary>
    /// Id of the pending one-second retry, cancelled before each new try and on Reset.
    /// </summary>
    int TweenId = 0;
    
    public LevelUpManager()
    {
    }
    public void WakeUp()
    {
        // Reset clears IsInitialized, so the block below runs on every WakeUp, re-reading the
        // baseline level and subscribing again.
        Reset();
        if (!IsInitialized) {
            CurrentLevel = Assets.Scripts.BaseObjects.Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.Level;
            subscribeToNotificationWithSelector(OKConstants.NotificationType.ProfileChanged, ProfileChanged);
            IsInitialized = true;
        }
	}

    void ProfileChanged(EvleTra.Notification n){
        // Only a rise counts. From 4, a profile at 5 shows the panel and makes 5 the baseline; a
        // drop to 3 leaves the baseline at 5, so a later 4 shows nothing and 6 shows it.
        if(CurrentLevel != Assets.Scripts.BaseObjects.Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.Level && Assets.Scripts.BaseObjects.Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.Level > CurrentLevel){
            CurrentLevel = Assets.Scripts.BaseObjects.Singleton<EvleTra.ProfileViewModel>.Instance.MyProfile.Level;
            TryDisplayingLevelUp();
        }
    }

    void TryDisplayingLevelUp(){
        LeanTween.cancel(TweenId);
    
        Canvas canvas = FindObjectOfType(typeof(Canvas)) as Canvas;
        // Any of these conditions waits one more second and tries again, with no limit on retries.
        if (!Singleton<ShopManager>.Instance.HasShopData() || canvas == null || (canvas != null && Singleton<EvleTra.SceneManager>.Instance.currentScene == "GameScene")){
            TweenId = LeanTween.delayedCall(1f, TryDisplayingLevelUp).id;
        }
        else{
            
            if (Singleton<ShopManager>.Instance.GetUnlockedItemImageURL() == null)
            {
                Instantiate(Resources.Load<LevelUpPanel>("LevelUpPanel"), canvas.transform, false);
            }else{
                // With an unlock image, the panel is built once the image loads; if it fails, the
                // panel is built without it.
                Singleton<Assets.Scripts.APIs.HTTPAPI>.Instance.LoadImage(Singleton<ShopManager>.Instance.GetUnlockedItemImageURL(), SetSprite, (string s) => SetSprite(null));
            }
        }   
    }
    void SetSprite(Sprite sprite)
    {
        // The image callback can come after this object is gone, and then nothing is built.
        if(this == null || this.gameObject == null){ return; }
        
        // The Canvas is looked up again, since the scene may have changed during the image load.
        Canvas canvas = FindObjectOfType(typeof(Canvas)) as Canvas;
        if (canvas != null)
        {
            LevelUpPanel panel = Instantiate(Resources.Load<LevelUpPanel>("LevelUpPanel"), canvas.transform, false);
            // With no image (its load failed) the panel shows no unlocked set.
            if (sprite != null)
            {
                panel.SetImage(sprite);
                panel.SetUnlockText("YENİ SET AÇILDI!");
            }
        }    
    }

    /// <summary>
    /// Cancels any pending retry and the subscription; WakeUp calls it before subscribing again.
    /// </summary>
    public void Reset(){
        LeanTween.cancel(TweenId);
        unSubscribe(OKConstants.NotificationType.ProfileChanged);
        IsInitialized = false;
    }
}

using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityThreading;
using Assets.Scripts.BaseObjects;
using EvleTra;

namespace EvleTra
{
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        AssetBundle bundle;
        UnityWebRequest download;
        public string ProgressValue = "Yükleniyor";
        int version = -1;

        public void WakeUp()
        {
            StartCoroutine(DownloadAndCacheAssetBundle());
        }

        void Update()
        {
            if (download == null)
                return ;

            int value = (int)(download.downloadProgress * 100);
            ProgressValue = "Yükleniyor %" + value.ToString();
        }

        //This function can be called from other scripts to request sprites
        public Sprite GetSprite(string name)
        {
            if (bundle == null)
            {
                return null;
            }
            if(bundle.Contains(name))
            {
                return bundle.LoadAsset<Sprite>(name);
            }
            else  //fallback
              return  bundle.LoadAsset<Sprite>("gameboard_gifticon");
        }

        private IEnumerator DownloadAndCacheAssetBundle()
        {
            if (version > 0 && version == ConfigManager.Instance.AssetBundleVersion && bundle != null && bundle.Contains("item_1"))
            {
                Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.AssetBundleLoaded);
                yield break;
            }

            // Wait for the caching system to be ready
            while (!Caching.ready)
            {
                yield return null;
            }
        
            string platformSuffix = string.Empty;

#if UNITY_ANDROID
		platformSuffix = "_android";
#elif UNITY_IOS
		platformSuffix = "_ios";
#endif

            // A bundle already loaded (an older version) is unloaded first: a bundle with the same
            // files cannot load beside it. Sprites already taken from it stay.
            if (bundle != null)
            {
                bundle.Unload(false);
            }

            // Start the download
            download = UnityWebRequest.GetAssetBundle(string.Format("https://cdn.example/ok/giftsassetbundle{0}.bundle?v={1}",
                                                            platformSuffix, ConfigManager.Instance.AssetBundleVersion),
                                                        (uint)ConfigManager.Instance.AssetBundleVersion,
                                                        0);
            yield return download.Send();

            while (!download.isDone)
            {
                yield return null;
            }

            if (!String.IsNullOrEmpty(download.error))
            {
                UnityThreadHelper.Dispatcher.Dispatch(() =>
                                                      {
                                                          Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.AssetBundleLoadError);
                                                      }
                                                      );
            
                download.Dispose();
                download = null;
                yield break;
            }

            bundle = ((DownloadHandlerAssetBundle)download.downloadHandler).assetBundle;
            download.Dispose();
            download = null;
            version = ConfigManager.Instance.AssetBundleVersion;
            UnityThreadHelper.Dispatcher.Dispatch(() =>
                                                  {
                                                      if (version > 0 && version == ConfigManager.Instance.AssetBundleVersion && bundle != null && bundle.Contains("item_1"))
                                                      {
                                                          Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.AssetBundleLoaded);
                                                      }
                                                      else
                                                      {
                                                          Assets.Scripts.BaseObjects.Singleton<NotificationCenter>.Instance.PostNotification(this, OKConstants.NotificationType.AssetBundleLoadError);
                                                      }
                                                  });
        }
    }
}

/*
 * Caches a single version-handler component built on first access of sharedInstance; its
 * GameObject is carried across scene loads by TELSAREXBaseManager's Awake.
 */
using UnityEngine;

namespace EvleTra
{
    public class TELSAREXVersionHandler : TELSAREXBaseManager
    {
        private static TELSAREXVersionHandler _sharedInstance;

        private TELSAREXVersionHandler()
        {
        }

        public static TELSAREXVersionHandler sharedInstance
        {
            get { return _sharedInstance ?? (_sharedInstance = new GameObject("TELSAREXVersionHandler").AddComponent<TELSAREXVersionHandler>()); }
        }

        public void Destroy()
        {
        }

        public void WakeUp()
        {
        }
    }
}

/*
 * Supplies a single alert-message manager component, created on the first read of sharedInstance
 * on a fresh GameObject of that name and cached for later reads; the base class keeps it across
 * scene loads.
 */
using UnityEngine;

namespace EvleTra
{
    public class TELSAREXAlertMessageManager : TELSAREXBaseManager
    {
        private TELSAREXAlertMessageManager()
        {
            
        }
        private static TELSAREXAlertMessageManager _sharedInstance;

        public static TELSAREXAlertMessageManager sharedInstance
        {
            get
            {
                return _sharedInstance ?? (_sharedInstance = new GameObject("TELSAREXAlertMessageManager").AddComponent<TELSAREXAlertMessageManager>());
            }
        }
        public void Destroy()
        {
        }

        public void WakeUp()
		{
		}
    }
}

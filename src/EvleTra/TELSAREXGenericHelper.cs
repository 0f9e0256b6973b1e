/*
 * Lazily creates one helper component on its own GameObject the first time sharedInstance is read,
 * then returns that same cached instance; the base Awake keeps it across scenes.
 */
using UnityEngine;

namespace EvleTra
{
    public class TELSAREXGenericHelper : TELSAREXBaseManager
    {
        private TELSAREXGenericHelper()
        {

        }
        private static TELSAREXGenericHelper _sharedInstance;

        public static TELSAREXGenericHelper sharedInstance
        {
            get
            {
                return _sharedInstance ?? (_sharedInstance = new GameObject("TELSAREXGenericHelper").AddComponent<TELSAREXGenericHelper>());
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

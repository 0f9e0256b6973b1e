/*
 * Base for manager components: Awake marks them with DontDestroyOnLoad, so their object survives
 * scene changes.
 */
using UnityEngine;

namespace EvleTra
{
    public class TELSAREXBaseManager : TELSAREXBaseMonoBehaviour
    {
        public TELSAREXBaseManager() { }
        

        private void Awake()
        {
            DontDestroyOnLoad(this);
        }
    }
}

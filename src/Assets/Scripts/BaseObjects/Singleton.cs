using UnityEngine;

namespace Assets.Scripts.BaseObjects
{
    /// <summary>
    /// The one object behind X.Instance. It is made on first access as its own GameObject that
    /// survives scene loads, so Awake has run before the getter returns. A destroyed instance is
    /// made again on the next access; while the application quits the getter returns null.
    /// Once made, it can be read from any thread.
    /// </summary>
    public class Singleton<T> : EvleTra.TELSAREXBaseMonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        private static bool applicationIsQuitting = false;

        private static readonly object instanceLock = new object();

        public static T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    return null;
                }

                // Plain reference check first, so reading a live instance off the main thread
                // touches nothing else.
                T current = instance;
                if (!ReferenceEquals(current, null) && current != null)
                {
                    return current;
                }

                lock (instanceLock)
                {
                    // Unity's == is also true for a destroyed instance, which is then replaced.
                    if (instance == null)
                    {
                        instance = (T)FindObjectOfType(typeof(T));
                        if (instance == null)
                        {
                            GameObject singleton = new GameObject(typeof(T).Name);
                            instance = singleton.AddComponent<T>();
                            DontDestroyOnLoad(singleton);
                        }
                    }

                    return instance;
                }
            }
        }

        private void OnApplicationQuit()
        {
            // Objects destroyed while quitting may still ask for Instance; they get null rather
            // than a new object that would outlive the application.
            applicationIsQuitting = true;
        }
    }
}

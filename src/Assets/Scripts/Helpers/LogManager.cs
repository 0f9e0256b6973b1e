/*
 * Writes a message to the Unity console; calls are left out entirely unless USE_LOGS is defined.
 */
using System.Diagnostics;

namespace Assets.Scripts.Helpers
{
    public class LogManager
    {
        [Conditional("USE_LOGS")]
        public static void Msg(object msg)
        {
            UnityEngine.Debug.Log(msg);
        }
    }
}

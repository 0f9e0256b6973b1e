// Stand-in for the Unity Thread Helper plug-in's main-thread helper.
using UnityEngine;
using UnityThreading;

/// <summary>
/// A hidden object, kept across scenes, whose Update runs the actions queued on the Dispatcher.
/// </summary>
public class UnityThreadHelper : MonoBehaviour
{
    private static Dispatcher dispatcher = new Dispatcher();
    private static readonly object gate = new object();
    private static UnityThreadHelper helper;

    /// <summary>
    /// The queue is usable from any thread; its actions run on the main thread in a later frame.
    /// </summary>
    public static Dispatcher Dispatcher
    {
        get
        {
            EnsureHelper();
            return dispatcher;
        }
    }

    /// <summary>
    /// Makes the helper object unless it exists. The first call has to come from the main thread
    /// (the game calls it while its launch scene wakes).
    /// </summary>
    public static void EnsureHelper()
    {
        lock (gate)
        {
            if (helper != null)
            {
                return;
            }
            // The queue belongs to the helper: a new one (a test's fresh world) starts empty.
            dispatcher = new Dispatcher();
            GameObject go = new GameObject("[UnityThreadHelper]");
            DontDestroyOnLoad(go);
            helper = go.AddComponent<UnityThreadHelper>();
        }
    }

    private void Update()
    {
        dispatcher.RunQueued();
    }
}

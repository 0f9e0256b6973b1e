/*
 * Keeps track of which scene is current and loads scenes by name through Unity's scene loader. It
 * also stores per-controller parameters between loads and tracks which registered on-screen
 * element is on top. Each public Goto method sets FromGameScene from the scene being left
 * (GotoGameScene leaves it as it is), then funnels into GotoScene, which resets the on-screen
 * counter and starts the load. WakeUp must run before SetParam, GetParams or RemoveParams, because
 * until then the parameter map is null and those calls throw NullReferenceException.
 */
using System.Collections.Generic;
using Assets.Scripts.BaseObjects;
using EvleTra;
using UnityEngine.SceneManagement;

namespace EvleTra
{
    public class SceneManager : Singleton<SceneManager>
    {
        /// <summary>
        /// Name of the scene that was last requested, not the one confirmed loaded; each Goto
        /// method compares it with "GameScene" before overwriting it.
        /// </summary>
        public string currentScene = "LaunchScene";

        public bool IsSceneActive = true;

        List<string> sceneHistory;

        string previousScene;

        /// <summary>
        /// True when the last transition (other than into GameScene) started from GameScene, so the
        /// next scene can tell it was reached from a match.
        /// </summary>
        public bool FromGameScene = false;

        /// <summary>
        /// Parameters grouped by the exact runtime type of the receiving controller; nothing else
        /// clears this map, so entries outlive scene loads until RemoveParams runs.
        /// </summary>
        Dictionary<System.Type, Dictionary<string, object>> sceneParameters;

        /// <summary>
        /// Depth counter for on-screen elements of the current scene; it is reset to 0 on every
        /// scene change, so ids handed out before a load are stale afterwards.
        /// </summary>
        int sceneCounter = 0;

        SceneManager()
        {
            
        }

        public void WakeUp()
        {
            sceneParameters = new Dictionary<System.Type, Dictionary<string, object>>();
        }

        /// <summary>
        /// Common path for every transition: it resets the on-screen counter, deactivates the info
        /// message manager, records the name in the history list and then loads the scene.
        /// </summary>
        void GotoScene(string sceneName)
        {
            sceneCounter = 0;
            InfoMessageManager.Instance.SetAsDeactive();
            if (sceneHistory == null)
            {
                sceneHistory = new List<string>();
            }

            sceneHistory.Add(sceneName);
            currentScene = sceneName;
            // LoadScene with no mode argument loads in single mode, which unloads the scenes that
            // are open now.
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }

        public void GotoRegisterScene()
        {
            if (currentScene == "GameScene")
            {
                FromGameScene = true;
            }
            else
            {
                FromGameScene = false;
            }

            currentScene = "RegisterLoginScene";
            GotoScene(currentScene);
        }

        public void GotoMainScene()
        {
            if (currentScene == "GameScene")
            {
                FromGameScene = true;
            }
            else
            {
                FromGameScene = false;
            }


            currentScene = "MainScene";
            GotoScene(currentScene);
        }

        public void GotoLobbyScene()
        {
            if (currentScene == "GameScene")
            {
                FromGameScene = true;
            }
            else
            {
                FromGameScene = false;
            }

            currentScene = "LobbyScene";
            GotoScene(currentScene);
        }

        public void GotoRoomsScene()
        {
            if (currentScene == "GameScene")
            {
                FromGameScene = true;
            }
            else
            {
                FromGameScene = false;
            }
            
            currentScene = "RoomsScene";
            GotoScene(currentScene);   
        }

        public void GotoGameScene()
        {
            // Entering GameScene does not touch FromGameScene, so the flag keeps whatever the
            // previous transition set.
            currentScene = "GameScene";
            GotoScene(currentScene);
        }

        public void GotoLaunchScene()
        {
            if (currentScene == "GameScene")
            {
                FromGameScene = true;
            }
            else
            {
                FromGameScene = false;
            }

            currentScene = "LaunchScene";
            GotoScene(currentScene);
        }

        /// <summary>
        /// Adds or overwrites one key under the given type; because lookups use
        /// controller.GetType(), the type passed here must be the receiver's concrete class and not
        /// a base class.
        /// </summary>
        public void SetParam(System.Type controller, string key, object value)
        {
            // Used only when the type has no map yet; in that case it becomes the type's first
            // entry.
            Dictionary<string, object> newDic = new Dictionary<string, object>(){{key, value}};

            if (sceneParameters.ContainsKey(controller))
            {
                Dictionary<string, object> dic = sceneParameters[controller];
                if (dic.ContainsKey(key))
                {
                    dic[key] = value;
                }
                else
                {
                    dic.Add(key, value);    
                }

                sceneParameters[controller] = dic;
            }
            else
            {
                sceneParameters.Add(controller, newDic);
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes the caller makes are seen by
        /// later readers; returns null when nothing was set for this controller's type.
        /// </summary>
        public Dictionary<string, object> GetParams(SceneController controller)
        {
            if (!sceneParameters.ContainsKey(controller.GetType()))
            {
                return null;
            }

            return sceneParameters[controller.GetType()];
        }

        public void RemoveParams(SceneController controller)
        {
            if (sceneParameters.ContainsKey(controller.GetType()))
            {
                sceneParameters.Remove(controller.GetType());
            }
        }

        /// <summary>
        /// Hands out ids in call order: after a scene change the first caller gets 1, the second 2,
        /// and so on.
        /// </summary>
        public int AddToOnScreenList()
        {
            sceneCounter++;
            return sceneCounter;
        }

        public void RemoveFromSceneList()
        {
            sceneCounter--;
        }

        /// <summary>
        /// Only the most recent id matches; for example with ids 1 and 2 issued, 2 is on top, and
        /// after one RemoveFromSceneList the counter is 1, so id 1 is on top again.
        /// </summary>
        public bool AmIOnTop(int sceneId)
        {
            return sceneId == sceneCounter;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using EvleTra;

namespace EvleTra
{
    /// <summary>
    /// Holds scene references to a table panel and the canvas. It does no per-frame work.
    /// </summary>
    public class PrivolioScene : MonoBehaviour
    {
       
        //Scene Components
        public TablePanel TableInstance = null;
        public Canvas MyCanvas;

        void Start()
        {
            
        }


        void Update()
        {

        }

    }//end of class
}//end of namespace

using UnityEngine;

namespace EvleTra
{
    /// <summary>
    /// Base of the scene controllers. Start points the info toasts at this scene's Canvas. A
    /// busy overlay, full or small, is shown over the Canvas until hideOverylay; one is shown at
    /// a time and a repeated show keeps it.
    /// </summary>
    public class SceneController : TELSAREXBaseMonoBehaviour
    {
        private GameObject overlay;

        protected override void Start()
        {
            base.Start();
            // Messages queued while no scene was shown get their view on this scene's Canvas.
            InfoMessageManager.Instance.SetAsActive();
        }

        protected void showOverlay()
        {
            ShowIndicator("SceneActivityIndicator");
        }

        /// <summary>
        /// The small spinner, which leaves the scene behind it in view.
        /// </summary>
        protected void showSmallOverlay()
        {
            ShowIndicator("ActivityIndicator");
        }

        /// <summary>
        /// Hides whichever overlay is shown; with none shown it does nothing.
        /// </summary>
        protected void hideOverylay()
        {
            if (overlay == null)
            {
                return;
            }

            Destroy(overlay);
            overlay = null;
        }

        protected void hideConnectionAlert()
        {
            var alert = FindObjectOfType(typeof(ConnectionAlertIndicator)) as ConnectionAlertIndicator;
            if (alert == null)
            {
                return;
            }

            Destroy(alert.gameObject);
        }

        private void ShowIndicator(string prefabName)
        {
            if (overlay != null)
            {
                return;
            }

            // Added last under the Canvas, so it draws above everything in the scene.
            overlay = Instantiate(Resources.Load<GameObject>(prefabName), GameObject.Find("Canvas").transform, false);
            overlay.transform.SetAsLastSibling();
        }
    }
}

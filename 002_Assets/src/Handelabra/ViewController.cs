using UnityEngine;

#pragma warning disable 0219, 0414
namespace Handelabra
{
    /// <summary>
    /// Base view controller. Every linked component may be left unassigned.
    /// </summary>
    public class ViewController : MonoBehaviour
    {
        // Linked components
        public GameObject MainCamera;
        public GameObject EventSystem;
        public NavigationBar NavigationBar;

        /// <summary>
        /// Turns off this view's own camera and event system when it is shown as a modal. Unlinked
        /// ones are skipped.
        /// </summary>
        public virtual void ConfigureAsModal()
        {
            if (MainCamera != null)
            {
                MainCamera.SetActive(false);
            }
            if (EventSystem != null)
            {
                EventSystem.SetActive(false);
            }
        }

        /// <summary>
        /// The base version ignores all arguments.
        /// </summary>
        public virtual void ConfigureWithParameters(params object[] args)
        {
            // do nothing.  subclasses should override this method if there are params to configure
        }
    }
}
#pragma warning restore

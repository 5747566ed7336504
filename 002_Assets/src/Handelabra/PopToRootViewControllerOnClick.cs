/*
 * Makes a button return navigation to the root scene: Awake hooks its click to
 * MenuController.PopToRootViewController, which reloads the root.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0414
namespace Handelabra
{
    [RequireComponent(typeof(Button))]
    public class PopToRootViewControllerOnClick : MonoBehaviour
    {
        void Awake()
        {
            Button btn = GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.AddListener(Pop);
            }
        }

        private void Pop()
        {
            MenuController.PopToRootViewController();
        }
    }
}
#pragma warning restore

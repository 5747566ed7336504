/*
 * Keeps a single persistent MenuController that tracks scene navigation as two stacks of scene
 * names: pushed scenes, whose top is the scene currently shown, and modal scenes loaded additively
 * on top of it. Static entry points forward to the instance, or log a warning when there is none;
 * push and present calls first create one in the editor if needed. Pops reload the scene left on
 * top with SceneManager.LoadScene, and GoBack closes the newest modal before popping a pushed
 * scene. A separate stack of registered objects decides which one gets to react to the back
 * button, at most once per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

#pragma warning disable 0219, 0414

namespace Handelabra {
	public class MenuController : MonoBehaviour {
		/// <summary>
		/// Set by the first MenuController to wake; later copies destroy themselves, so all the
		/// static calls act on this one object.
		/// </summary>
		private static MenuController _instance;
        public static MenuController Instance { get { return _instance; } }

        /// <summary>
        /// The stacks are runtime state only; NonSerialized keeps Unity from saving them with the
        /// component or showing them in the inspector.
        /// </summary>
        [NonSerialized]
        private Stack<string> PushedViewControllerStack = new Stack<string>();
        [NonSerialized]
        private Stack<string> PresentedModalViewControllerStack = new Stack<string>();

        [NonSerialized]
        Stack<MonoBehaviour> _backButtonStack = new Stack<MonoBehaviour>();
        [NonSerialized]
        bool _allowBackButton = true;

        public string RootViewControllerName { get; private set; }
        /// <summary>
        /// Returns null when there is no instance or the pushed stack is empty.
        /// </summary>
        public static string TopViewController
        {
            get
            {
                if (_instance != null && _instance.PushedViewControllerStack.Count > 0)
                {
                    return _instance.PushedViewControllerStack.Peek();
                }
                return null;
            }
        }

		void Awake () {
			if (_instance != null) {
				// A duplicate removes its whole GameObject, not just this component, so the
				// original's state stays intact.
				Destroy(gameObject);
				return;
			}
			_instance = this;
            DontDestroyOnLoad(this);
		}

        void OnEnable()
        {
            if (_instance == null) {
                _instance = this;
            }
            // Runs for whichever object is enabled, but the static call always acts on the current
            // instance and makes the active scene the root when it differs from the stored root.
            SetRootViewController();
        }

		void OnDestroy() {
			if (_instance != this) {
				return;
			}
			_instance = null;
		}

        void LateUpdate()
        {
            _allowBackButton = true;
        }
        
        static void CreateInstanceInEditorIfNecessary()
        {
            // AddComponent runs Awake on the new object right away, so Instance is already set
            // when the calling method checks it, and OnEnable makes the current scene the root.
            if (Application.isEditor && Instance == null)
            {
                GameObject menuControllerObj = new GameObject("MenuController");
                menuControllerObj.AddComponent<MenuController>();
            }
        }

        public static void SetRootViewController()
        {
            string levelName = SceneManager.GetActiveScene().name;
            if (Instance != null)
            {
                // Resets only on a change: if the root is MainMenu and the active scene is
                // MainMenu, the stack is left as it is; if the active scene is Shop, the stack
                // becomes [Shop] and the visit is logged.
                if (levelName != Instance.RootViewControllerName)
                {
                    Instance._SetRootViewController(levelName);
                    AnalyticsHelper.LogScreenVisit(levelName);
                }
            }
            else
            {
                Debug.LogWarning("SetRootViewController called with no MenuController.Instance");
            }
        }

        public static void PushViewController(string levelName)
        {
            CreateInstanceInEditorIfNecessary();
            if (Instance != null)
            {
                Instance._PushViewController(levelName);
            }
            else
            {
                Debug.LogWarning("PushViewController called with no MenuController.Instance");
            }
        }

        public static void PushViewControllerAdditive(string levelName)
        {
            CreateInstanceInEditorIfNecessary();
            if (Instance != null)
            {
                Instance._PushViewControllerAdditive(levelName);
            }
            else
            {
                Debug.LogWarning("PushViewControllerAdditive called with no MenuController.Instance");
            }
        }

        /// <summary>
        /// Unlike the push and present calls, the pop and back calls never create an instance in
        /// the editor.
        /// </summary>
        public static void GoBack()
        {
            if (Instance != null)
            {
                Instance._GoBack();
            }
            else
            {
                Debug.LogWarning("GoBack called with no MenuController.Instance");
            }
        }

        public static void PopViewController()
        {
            if (Instance != null)
            {
                Instance._PopViewController();
            }
            else
            {
                Debug.LogWarning("PopViewController called with no MenuController.Instance");
            }
        }

        public static void PopToViewController(string levelName)
        {
            if (Instance != null)
            {
                Instance._PopToViewController(levelName);
            }
            else
            {
                Debug.LogWarning("PopToViewController called with no MenuController.Instance");
            }
        }

        public static void PopToRootViewController()
        {
            if (Instance != null)
            {
                Instance._PopToRootViewController();
            }
            else
            {
                Debug.LogWarning("PopToRootViewController called with no MenuController.Instance");
            }
        }

        public static void PresentModalViewController(string sceneName, string vcName=null, params object[] args)
        {
            CreateInstanceInEditorIfNecessary();
            if (Instance != null)
            {
                Instance._PresentModalViewController(sceneName, vcName, args);
            }
            else
            {
                Debug.LogWarning("PresentModalViewController called with no MenuController.Instance");
            }
        }

        public static void DismissModalViewController()
        {
            if (Instance != null)
            {
                Instance._DismissModalViewController();
            }
            else
            {
                Debug.LogWarning("DismissModalViewController called with no MenuController.Instance");
            }
        }

        private void _SetRootViewController(string levelName)
        {
            // Discards all history, so the new root is the only scene a pop can return to.
            PushedViewControllerStack.Clear();
            PushedViewControllerStack.Push(levelName);
            RootViewControllerName = levelName;
        }

        /// <summary>
        /// Returns the name unchanged; push and pop-to pass names through it before using them as
        /// stack entries.
        /// </summary>
        public static string GetActualLevelName(string levelName) {
            return levelName;
        }

        private void _PushViewController(string levelName)
        {
            levelName = GetActualLevelName(levelName);
            AnalyticsHelper.LogScreenVisit(levelName);
            // The name is pushed before loading, so TopViewController already reports the new
            // scene while the load is in progress.
            PushedViewControllerStack.Push(levelName);
            SceneManager.LoadScene(levelName);
        }

        private void _PushViewControllerAdditive(string levelName)
        {
            levelName = GetActualLevelName(levelName);
            AnalyticsHelper.LogScreenVisit(levelName);
            // Pushed like a normal scene, so a later pop loads the scene below it in single mode
            // and replaces every loaded scene.
            PushedViewControllerStack.Push(levelName);
            SceneManager.LoadScene(levelName, LoadSceneMode.Additive);
        }

        private void _GoBack()
        {
            // Modals close before pushed scenes, so one back press with a modal open leaves the
            // underlying scene where it is.
            if (PresentedModalViewControllerStack.Count > 0)
            {
                _DismissModalViewController();
            }
            else if (PushedViewControllerStack.Count > 0)
            {
                _PopViewController();
            }
            else
            {
                Debug.LogWarning("GoBack called with nothing to go back to!");
            }
        }

        private void _PopViewController()
        {
            // The root can never be popped: with [MainMenu] alone nothing happens; with [MainMenu,
            // Options] Options is removed and MainMenu is loaded again from scratch.
            if (PushedViewControllerStack.Count <= 1)
            {
                Debug.LogWarning("PopViewController called with only the root view controller on the stack.");
                return;
            }
            PushedViewControllerStack.Pop();
            string top = PushedViewControllerStack.Peek();
            AnalyticsHelper.LogScreenVisit(top);
            SceneManager.LoadScene(top);
        }
        
        private void _PopToViewController(string levelName)
        {
            levelName = GetActualLevelName(levelName);
            // The Contains check guarantees the loop finds the name before the stack runs out, so
            // Peek never meets an empty stack.
            if (PushedViewControllerStack.Contains(levelName))
            {
                // Stops at the topmost matching entry, so a name pushed twice keeps its upper
                // copy. If the name is already on top nothing is popped, but the scene is still
                // reloaded.
                for (string top=PushedViewControllerStack.Peek(); top!=levelName && PushedViewControllerStack.Count>0; top=PushedViewControllerStack.Peek())
                {
                    PushedViewControllerStack.Pop();
                }
                AnalyticsHelper.LogScreenVisit(levelName);
                SceneManager.LoadScene(levelName);
            }
            else
            {
                Debug.LogWarning("Cannot pop to view controller " + levelName + " because it is not in the stack.");
            }
        }

        private void _PopToRootViewController()
        {
            // Leaves exactly one entry, the root, which is reloaded even when it was already on
            // top.
            while (PushedViewControllerStack.Count > 1)
            {
                PushedViewControllerStack.Pop();
            }
            string top = PushedViewControllerStack.Peek();
            AnalyticsHelper.LogScreenVisit(top);
            SceneManager.LoadScene(top);
        }

        private void _PresentModalViewController(string sceneName, string vcName=null, params object[] args)
        {
            if (string.IsNullOrEmpty(vcName))
            {
                // With no name given, the root object is expected to be named after the scene,
                // e.g. scene Settings looks for SettingsViewController.
                vcName = sceneName + "ViewController";
            }

            StartCoroutine(_PresentModalViewControllerCoroutine(sceneName, vcName, args));
        }

        private IEnumerator _PresentModalViewControllerCoroutine(string sceneName, string vcName, params object[] args)
        {
            // The coroutine waits here until the additive load finishes, so the scene's root
            // objects can be searched.
            yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            Scene scene = SceneManager.GetSceneByName(sceneName);
            if (scene.IsValid() && scene.isLoaded)
            {
                GameObject rootGO = scene.GetRootGameObjects().Where(o => o.name == vcName).FirstOrDefault();
                if (rootGO != null)
                {
                    ViewController rootVC = rootGO.GetComponent<ViewController>();
                    if (rootVC != null)
                    {
                        // ConfigureAsModal runs before the parameters are applied and before the
                        // scene is recorded; on any error below, the modal stack is left
                        // unchanged.
                        rootVC.ConfigureAsModal();
                        rootVC.ConfigureWithParameters(args);
                        PresentedModalViewControllerStack.Push(sceneName);
                    }
                    else
                    {
                        Debug.LogError("ViewController game object does not have a ViewController component: " + sceneName, rootGO);
                    }
                }
                else
                {
                    Debug.LogError("Could not find ViewController in scene root game objects: " + sceneName);
                }
            }
            else
            {
                Debug.LogError("Could not load scene: " + sceneName);
            }
        }

        private void _DismissModalViewController()
        {
            // Unloading is asynchronous, so the modal's objects may still exist for a few frames
            // after this returns.
            string sceneName = PresentedModalViewControllerStack.Pop();
            SceneManager.UnloadSceneAsync(sceneName);
        }

        public static void RegisterForBackButton(MonoBehaviour obj)
        {
            if (Instance != null)
            {
                Instance._RegisterForBackButton(obj);
            }
        }

        public static void UnregisterForBackButton(MonoBehaviour obj)
        {
            if (Instance != null)
            {
                Instance._UnregisterForBackButton(obj);
            }
        }

        public static bool ShouldGoBack(MonoBehaviour obj)
        {
            if (Instance != null)
            {
                return Instance._ShouldGoBack(obj);
            }
            return false;
        }

        private void _RegisterForBackButton(MonoBehaviour obj)
        {
            // A holder should register when it becomes active and unregister in reverse order,
            // because removal only works from the top.
            _backButtonStack.Push(obj);
        }

        private void _UnregisterForBackButton(MonoBehaviour obj)
        {
            if (_backButtonStack.Count > 0)
            {
                // An object that is not on top is left in place and only a warning is logged; the
                // stack is not searched.
                if (obj == _backButtonStack.Peek())
                {
                    _backButtonStack.Pop();
                }
                else
                {
                    Debug.LogWarning("UnregisterForBackButton called with object not on top: " + obj.name, obj);
                }
            }
            else
            {
                Debug.LogWarning("UnregisterForBackButton called with an empty stack: " + obj.name, obj);
            }
        }

        private bool _ShouldGoBack(MonoBehaviour obj)
        {
            // Is true only for the top registered object, while the back button is pressed, and
            // only on the first such call in the frame.
            if (_allowBackButton && AndroidHelper.IsBackButtonPressed() && obj == _backButtonStack.Peek())
            {
                _allowBackButton = false;
                return true;
            }
            return false;
        }
    }
}

#pragma warning restore

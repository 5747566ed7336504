namespace Handelabra.OneDeckDungeon.View
{
    using DG.Tweening;
    using System;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using Handelabra.OneDeckDungeon;
    using System.Collections;

    public class LoadingViewController : MonoBehaviour
    {
        public RectTransform IndeterminateProgressIndicator;

        [NonSerialized]
        AsyncOperation _loadingOperation;

        // Use this for initialization
        void Start()
        {
            AudioHelper.FadeOutMusicAndEffects();
            StartCoroutine(StartLoad());

            // -720 degrees over 3 seconds is two full clockwise turns. FastBeyond360 keeps the
            // whole angle instead of taking the shortest path, and -1 loops forever.
            IndeterminateProgressIndicator.DOLocalRotate(new Vector3(0, 0, -720), 3, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear).SetLoops(-1);
        }

        // Update is called once per frame
        void Update()
        {
        }

        IEnumerator StartLoad()
        {
            // request cleanup here!
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();

            // sit for a moment into show the empty loading screen then press it forward
            yield return new WaitForEndOfFrame();

            string gameScene = "GameView";
            // An additive load keeps this loading scene on screen while GameView loads. "Loading"
            // is unloaded only after GameView becomes the active scene.
            _loadingOperation = SceneManager.LoadSceneAsync(gameScene, LoadSceneMode.Additive);

            // wait for it to finish
            yield return _loadingOperation;

            // set it as active now that it's loaded
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(gameScene));

            // unload the current one
            SceneManager.UnloadSceneAsync("Loading");

        }
    }
}

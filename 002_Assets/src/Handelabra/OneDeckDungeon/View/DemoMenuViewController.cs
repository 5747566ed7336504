/*
 * Sets up the demo main menu: Awake passes the inspector-assigned card prefabs to the card view
 * factory. Start plays menu music and a looping fire sound, destroys leftover game data
 * containers, wipes stored preferences and reapplies volume. PlayTutorial installs a bundled save
 * as the continue-game file, turns hints on and pushes the loading view.
 */
using Handelabra.OneDeckDungeon.View;
using System;
using System.IO;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class DemoMenuViewController : MonoBehaviour
    {
        private void Awake()
        {
            // Done in Awake, which Unity runs before any Start in the scene, so card views built
            // later find the prefabs.
            CardViewFactory.CardViewPrefabs = this.CardViewPrefabs;
        }

        private void Start()
        {
            MusicHelper.EnsureMusicIsPlaying("MainMenu", false, null);
            EffectsHelper.PlayEffect("FireCrackling", true, 1f, 0f, 1f);
            if (EndGameDataContainer.Instance != null)
            {
                UnityEngine.Object.Destroy(EndGameDataContainer.Instance);
            }
            if (NewGameDataContainer.Instance != null)
            {
                UnityEngine.Object.Destroy(NewGameDataContainer.Instance);
            }
            // Volumes are reread after the wipe so audio follows the cleared preferences rather
            // than those of an earlier session.
            PlayerPrefsX.DeleteAll();
            AudioHelper.UpdateEffectsVolumeFromPrefs();
            AudioHelper.UpdateMusicVolumeFromPrefs();
        }

        public void PlayTutorial()
        {
            string sourceFileName = Path.Combine(Application.streamingAssetsPath, "DemoSave.dat");
            string destFileName = Path.Combine(GameSerializer.GetSaveFolder(), GameSerializer.GetSaveFileFullName("ContinueGame"));
            // Overwrite is true, so any existing continue-game save is replaced by the demo save.
            File.Copy(sourceFileName, destFileName, true);
            PlayerPrefsX.SetBool("EnableHints", true);
            MenuController.PushViewController("Loading");
        }

        public CardViewPrefabs CardViewPrefabs;
    }
}

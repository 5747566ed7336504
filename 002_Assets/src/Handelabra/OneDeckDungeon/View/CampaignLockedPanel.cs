/*
 * Shows a check mark for each core dungeon the player has won at least once, based on a
 * per-dungeon win stat read when the panel starts.
 */
namespace Handelabra.OneDeckDungeon.View
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using Handelabra.OneDeckDungeon;
    using System.Linq;

    public class CampaignLockedPanel : MonoBehaviour
    {
        public Image[] CheckImages;

        // Use this for initialization
        void Start()
        {
            // CheckImages is paired with CoreGameDungeons by index, so it must not be longer than
            // that sequence, or ElementAt throws; a missing stat counts as no wins.
            for (int i = 0; i < CheckImages.Length; i++)
            {
                string id = GameConstants.CoreGameDungeons.ElementAt(i);
                int? defeated = SocialHelper.GetStat("Wins_" + id);
                bool enabled = defeated.HasValue && defeated > 0;
                CheckImages[i].gameObject.SetActive(enabled);
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}

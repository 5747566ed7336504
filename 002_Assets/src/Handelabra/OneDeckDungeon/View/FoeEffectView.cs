/*
 * Fills a title label and an effect label, either from a foe's effect controller or from a dungeon
 * floor. Effect text passes through TextHelper.ReplaceTemplates with a null second argument before
 * display.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class FoeEffectView : MonoBehaviour
    {
        public TextMeshProUGUI TitleLabel;
        public TextMeshProUGUI EffectLabel;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// A null effect clears both labels, which lets one view stand empty.
        /// </summary>
        public void Configure(Engine.Controller.EffectController foeEffect)
        {
            if (foeEffect != null)
            {
                this.TitleLabel.text = foeEffect.Title;
                this.EffectLabel.text = TextHelper.ReplaceTemplates(foeEffect.Body, null);
            }
            else
            {
                this.TitleLabel.text = null;
                this.EffectLabel.text = null;
            }
        }

        /// <summary>
        /// The floor title is always shown; only the effect text is cleared when the floor has no
        /// effect controller.
        /// </summary>
        public void Configure(Engine.Controller.DungeonFloorController floor)
        {
            this.TitleLabel.text = floor.Title;
            if (floor.EffectController != null)
            {
                this.EffectLabel.text = TextHelper.ReplaceTemplates(floor.EffectController.Body, null);
            }
            else
            {
                this.EffectLabel.text = null;
            }
        }
    }
}

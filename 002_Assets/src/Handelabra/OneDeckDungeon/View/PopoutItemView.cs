/*
 * Shows one encounter card in a pop-out with a button to convert it to XP; Configure passes the
 * card to both and hands the completion handler to the button.
 */
using UnityEngine;
using UnityEngine.Events;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class PopoutItemView : MonoBehaviour
    {
        public EncounterCardView EncounterCardView;
        public ConvertXPButton ConvertXPButton;

        private void Start()
        {
            Canvas canvas = GetComponent<Canvas>();
            // Lets this canvas use its own sort order, independent of any parent canvas.
            canvas.overrideSorting = true;
        }

        public void Configure(EncounterCardController card, UnityAction<CardController> completionHandler)
        {
            EncounterCardView.Configure(card, true);
            ConvertXPButton.Configure(card, completionHandler);
        }
    }
}

/*
 * Shows a single card, chosen in the Inspector, as a card view under this object. It builds a
 * throwaway game whose dungeon and heroes are picked so that card exists, then looks up the card's
 * controller and creates a scaled view for it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class AddCardViewHere : MonoBehaviour
    {
        public string CardIdentifier;

        public Engine.CardType CardType;

        public CardViewFactory.CardViewType CardViewType;

        public Engine.DeckType DeckType;

        public float Scale = 1.0f;

        private void Start()
        {
            // Hero cards use this default dungeon. Other card types get a "Mage" hero so the game
            // always has at least one hero.
            string dungeon = "DragonsCave";
            List<string> heroes = new List<string>();
            switch (CardType)
            {
                case Engine.CardType.Hero:
                    heroes.Add(CardIdentifier);
                    break;
                case Engine.CardType.Dungeon:
                    dungeon = CardIdentifier;
                    heroes.Add("Mage");
                    break;
                default:
                    heroes.Add("Mage");
                    break;
            }
            Engine.Model.Game game = new Engine.Model.Game(
                dungeon,
                heroes,
                GameConstants.CoreGamePotions,
                difficulty: Engine.Difficulty.Standard,
                deckTypes: new Engine.DeckType[] { DeckType }
            );
            Engine.Controller.GameController gameController = new Engine.Controller.GameController(game);
            Engine.Controller.CardController cardController = gameController.FindCardController(CardIdentifier);
            // Level and stairs cards may not be found by identifier, so each falls back to its own
            // controller list.
            if (cardController == null && CardType == Engine.CardType.Level)
            {
                cardController = gameController.LevelControllers.FirstOrDefault(l => l.Identifier == CardIdentifier);
            }
            else if (cardController == null && CardType == Engine.CardType.Stairs)
            {
                cardController = gameController.StairsCardController;
            }
            if (cardController != null)
            {
                CardView instance = CardViewFactory.CreateCardView(cardController, CardViewType, transform);
                // Scale applies evenly on all three axes; 0.5 halves the view's size.
                instance.transform.localScale = ((Vector3.one) * Scale);
            }
            else
            {
                // Passing this component as the context lets the editor highlight the object whose
                // setup failed.
                Debug.LogError("AddCardViewHere could not find card", this);
            }
        }
    }
}

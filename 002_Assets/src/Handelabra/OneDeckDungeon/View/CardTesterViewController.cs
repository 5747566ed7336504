/*
 * Previews a single card, chosen by identifier, in a full-card panel. IdentifierSubmitted first
 * works out whether the identifier names an encounter, a dungeon or a hero. It then builds a
 * throwaway Game around that card so a controller for it exists, looks the controller up and shows
 * it, adding the challenge checklist for heroes. The identifier and the front/back choice are kept
 * in PlayerPrefsX, so Start can reopen the last card. Next and Previous step through a fixed list
 * of identifiers by rewriting the input field and resubmitting.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class CardTesterViewController : MonoBehaviour
    {
        public TMP_InputField IdentifierInputField;
        public Toggle FrontSideToggle;
        public FullCardPanel FullCardPanel;
        void Start()
        {
            // Restores the values that IdentifierSubmitted and SideToggled save; an empty saved
            // identifier leaves the panel blank.
            this.IdentifierInputField.text = PlayerPrefsX.GetString("CardTesterIdentifier");
            this.FrontSideToggle.isOn = PlayerPrefsX.GetBool("CardTesterFront");
            if (!string.IsNullOrEmpty(IdentifierInputField.text))
            {
                IdentifierSubmitted();
            }
        }

        void Update()
        {

        }

        public void IdentifierSubmitted()
        {
            // Clears the previous card first, so a failed lookup leaves the panel empty rather
            // than showing a stale card.
            this.FullCardPanel.RemoveCard();
            string identifier = this.IdentifierInputField.text;
            // These are the defaults when the identifier is not a dungeon or a hero; the Game
            // built below always needs one dungeon, one hero and a challenge deck.
            string dungeonIdentifier = "LichsTomb";
            string heroIdentifier = "Archer";
            DeckType challengeDeckType = DeckType.BaseGame;
            EncounterCardDefinition encounterDef = DefinitionCache.GetEncounterCardDefinition(identifier);
            if (encounterDef != null)
            {
                // encounter
                Debug.Log("It's an encounter: " + encounterDef);
                // Any expansion value other than "BaseGame" selects the ForestOfShadows challenge
                // deck for the Game built below.
                if (encounterDef.ExpansionIdentifier != "BaseGame")
                {
                    challengeDeckType = DeckType.ForestOfShadows;
                }
            }
            else
            {
                DungeonCardDefinition dungeonDef = DefinitionCache.GetDungeonCardDefinition(identifier);
                if (dungeonDef != null)
                {
                    // dungeon
                    Debug.Log("It's a dungeon: " + dungeonDef);
                    dungeonIdentifier = identifier;
                }
                else
                {
                    // if not dungeon nor challenge, then we can assume it's a hero
                    HeroCardDefinition heroDef = DefinitionCache.GetHeroCardDefinition(identifier);
                    if (heroDef != null)
                    {
                        // hero
                        Debug.Log("It's a hero: " + heroDef);
                        heroIdentifier = identifier;
                    }
                }
            }

            // The game exists only so the card's controller can be found; for example, identifier
            // "Archer" yields a Game with dungeon LichsTomb and hero Archer.
            Game gameModel = new Game(dungeonIdentifier, heroIdentifier.ToEnumerable(), GameConstants.CoreGamePotions, null, Difficulty.Veteran, null, challengeDeckType.ToEnumerable());

            GameController gameController = new GameController(gameModel);

            CardController card = gameController.FindCardController(identifier); 

            // Level identifiers are not found as card controllers, so the level controllers are
            // searched by identifier instead.
            if(card == null) // it's an endgame
            {
                card = gameController.LevelControllers.FirstOrDefault(l => l.Identifier == identifier);
            }

            if (card != null)
            {
                Debug.Log("Found card: " + card);
                this.FullCardPanel.ShowCard(card, this.FrontSideToggle.isOn);

                if (card.IsHero) // if it's a hero, we also need to load the challenge cards
                {
                    // The checklist is loaded or created for this hero's identifier under
                    // "BaseGameChecklist", then shown beside the card.
                    Checklist checklist = GameSerializer.LoadOrCreateChecklist(card.Identifier, "BaseGameChecklist");
                    ChecklistController checklistController = new ChecklistController(checklist, gameModel, null, card.Identifier);


                    this.FullCardPanel.ShowChecklist(checklistController);
                }

            }
            else
            {
                Debug.LogWarning("Could not find card: " + identifier);
            }

            // Saved even when no card was found, so Start retries the same identifier on the next
            // run.
            PlayerPrefsX.SetString("CardTesterIdentifier", this.IdentifierInputField.text);
            PlayerPrefsX.SetBool("CardTesterFront", this.FrontSideToggle.isOn);
        }

        public void SideToggled()
        {
            PlayerPrefsX.SetBool("CardTesterFront", this.FrontSideToggle.isOn);
        }

        /// <summary>
        /// Builds the cycle list in a fixed order: heroes, dungeons, base encounters, Forest of
        /// Shadows encounters, then the level identifiers of a fresh default game. Example with 40
        /// entries and text not in the list: Next turns index -1 into (-1 + 1 + 40) % 40 = 0, the
        /// first entry. Previous first resets the index to 0, so (0 - 1 + 40) % 40 = 39, the last
        /// entry. Adding Count before % keeps the value non-negative when stepping back from entry
        /// 0.
        /// </summary>
        private void SwitchCard(int offset)
        {
            GameController gameController = new GameController(new Game("LichsTomb", "Archer".ToEnumerable(), GameConstants.CoreGamePotions));
            var identifiers = GameConstants.AvailableHeroes.Concat(GameConstants.AvailableDungeons)
                .Concat(Constants.CanonicalEncounterIdentifiersBaseGame).Concat(Constants.CanonicalEncounterIdentifiersForestOfShadows)
                .Concat(gameController.LevelControllers.Select(l => l.Identifier)).ToList();
            int index = identifiers.IndexOf(this.IdentifierInputField.text);
            if (index < 0 && offset < 0)
            {
                index = 0;
            }
            this.IdentifierInputField.text = identifiers[(index + offset + identifiers.Count) % identifiers.Count];
            IdentifierSubmitted();
        }

        public void NextClicked()
        {
            this.SwitchCard(1);
        }

        public void PreviousClicked()
        {
            this.SwitchCard(-1);
        }
    }
}

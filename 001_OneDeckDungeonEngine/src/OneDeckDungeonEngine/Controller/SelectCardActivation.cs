/*
 * Asks decision makers to pick one card from a list of choices for a stated reason, then hands the
 * pick to a caller-supplied callback. The view reports the choice through GiveInfo. DoActivation
 * deactivates the activation and runs the callback with this object, from which SelectedCard is
 * read. ToFriendlyString builds the prompt text from the reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SelectCardActivation : Activation
    {
        public IEnumerable<CardController> CardChoices { get; private set; }

        public CardController SelectedCard { get; private set; }

        public SelectCardsReason SelectCardReason { get; private set; }

        /// <summary>
        /// Typed to receive a SelectCardActivation; the base constructor is given null instead of a
        /// response.
        /// </summary>
        public Action<SelectCardActivation> Response { get; private set; }

        /// <summary>
        /// Stays null unless GiveInfo records an opened door.
        /// </summary>
        public override RevealInformationType? RevealedInformationType { get; protected set; }

        public SelectCardActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, IEnumerable<CardController> cardControllerChoices, SelectCardsReason reason, Action<SelectCardActivation> response, Func<Activation, Boolean> doNotDisable)
            : base(gameController, source, decisionMakers, null, false, false, doNotDisable)
        {
            // The choices are stored as given and read here only when building the prompt text.
            this.CardChoices = cardControllerChoices;
            this.SelectCardReason = reason;
            this.Response = response;
        }

        public void GiveInfo(CardController selectedCardController)
        {
            // A null selection is accepted and stored.
            this.SelectedCard = selectedCardController;

            // Only choosing a closed encounter door while opening or entering doors marks the
            // selection as revealing an opened door. An already open door, a non-encounter card or
            // any other reason leaves the revealed type as it was.
            if (this.SelectCardReason == SelectCardsReason.OpeningOrEnteringDoor && this.SelectedCard != null && this.SelectedCard.IsEncounter && this.SelectedCard.ToEncounter().IsDoorClosed)
                this.RevealedInformationType = RevealInformationType.OpenedDoor;
        }

        public override void DoActivation()
        {
            // Deactivation comes first, so this activation is already inactive while the callback
            // runs.
            this.DeactivateSelf();

            // Without a callback, the selection is dropped after deactivation.
            if (this.Response != null)
                this.Response(this);
        }

        public override String ToFriendlyString()
        {
            switch (this.SelectCardReason)
            {
                // Door choices are listed by identifier, while experience conversions list card
                // titles. Other reasons give a fixed prompt, and any reason not listed falls
                // through to a warning text naming it.
                case SelectCardsReason.OpeningOrEnteringDoor:
                    return "Select which door to open or enter: " + this.CardChoices.Select(cc => cc.Identifier).ToCommaList();
                case SelectCardsReason.ConvertingItemToExperience:
                case SelectCardsReason.ConvertingSkillToExperience:
                    return "Select which encounter card should be converted to experience: " + this.CardChoices.Select(cc => cc.Title).ToCommaList();
                case SelectCardsReason.HeroToTakeExtraDamage:
                    return "Select which hero should take an extra point of damage.";
                case SelectCardsReason.HeroToGainItem:
                    return "Select which hero will gain the item.";
                case SelectCardsReason.HeroToGainSkill:
                    return "Select which hero will gain the skill.";
                case SelectCardsReason.HeroToGetBonusHeroicDie:
                    return "Select which hero will gather the bonus heroic dice.";
                case SelectCardsReason.HeroToGatherDiceFirst:
                    return "Select which hero should gather their dice first.";
                case SelectCardsReason.HeroToHeal:
                    return "Select which hero will get healed.";
                case SelectCardsReason.HeroToRollDice:
                    return "Select which hero will roll the dice.";
                case SelectCardsReason.HeroToUsePotion:
                    return "Select which hero will benefit from the potion.";
                case SelectCardsReason.HeroToTakeOneDamage:
                    return "Select which hero will take 1 damage.";
                case SelectCardsReason.HeroToTakeTwoDamage:
                    return "Select which hero will take 2 damage.";
                case SelectCardsReason.HeroToGetConvertedHeroicDie:
                    return "Select which hero gains the converted heroic die.";
                case SelectCardsReason.HeroToTakeOnePoison:
                    return "Select which hero will take 1 poison token.";
                case SelectCardsReason.HeroToTakeExtraPoison:
                    return "Select which hero will take 1 extra poison token.";
                case SelectCardsReason.DiscardingDoor:
                    return "Select door to discard.";
                case SelectCardsReason.ConvertingPoisonToWound:
                    return "Select hero to convert poison to wound.";
                case SelectCardsReason.HeroToRemovePoison:
                    return "Select hero to remove poison.";
                default:
                    return "WARNING: Incoming SelectCardActivation has unhandled CardsActivationReason: " + this.SelectCardReason;
            }
        }
    }
}

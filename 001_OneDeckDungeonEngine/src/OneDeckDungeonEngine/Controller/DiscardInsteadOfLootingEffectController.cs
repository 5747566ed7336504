/*
 * Sends an encounter card to the discard pile instead of letting it be looted. The card answers
 * "cannot be looted" while no invisibility potion was used this turn or round and not every armor
 * box is covered. After a change into the ClaimLoot state, that same answer decides whether
 * DoEffect moves the owning card to the discard pile.
 */
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class DiscardInsteadOfLootingEffectController : EffectController
    {
        public DiscardInsteadOfLootingEffectController(GameController gameController, Effect effect) : base(gameController, effect, null)
        {
            // Registers this controller for the EncounterCardCanBeLooted ask, which
            // AskIfEncounterCardCanBeLooted below answers.
            this.AddToAskList(AskType.EncounterCardCanBeLooted);
        }

        public override bool? AskIfEncounterCardCanBeLooted(EncounterCardController card)
        {
            if (OwnerCardController.IsNotNullAnd(cc => cc.IsEncounter))
            {
                IEnumerable<UsePotionJournalEntry> usePotionEntry = Journal.FindUsePotionEntries(e => e.PotionUsed.Effect.EffectClassType == EffectClassType.Invisibility);
                if (!this.GameController.HasJournalEntriesThisTurnOrRound(usePotionEntry) && !this.GameController.AreAllArmorBoxesCovered())
                {
                    return false;
                }
            }
            // Null gives no answer either way. The card argument is never read; only the owner
            // card is checked.
            return null;
        }

        public override void AfterAction(GameAction action)
        {
            if (IsChangeStateAction(action, cs => cs.ToStateController.IsStateType(StateType.ClaimLoot)))
            {
                bool? result = AskIfEncounterCardCanBeLooted(this.CurrentEncounterCardController);
                if (result.HasValue && result.Value == false)
                {
                    DoEffect();
                }
            }
        }


        public override void DoEffect()
        {
            // Only an encounter card can be discarded here. Any other owner just logs a warning.
            if (this.OwnerCardController != null && this.OwnerCardController.IsEncounter)
            {
                MoveCard(this.OwnerCardController, this.Discard);
            }
            else
            {
                Log.Warning("DiscardInsteadOfLootingEffectController: Was not able to discard the card because the Owner of this effect was not an EncounterCardController.");
            }
        }
    }
}

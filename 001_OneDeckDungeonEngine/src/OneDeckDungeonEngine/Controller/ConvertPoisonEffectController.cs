/*
 * Turns one poison token into one point of damage on a hero when a watched action meets the
 * effect's condition after it runs. If no hero has poison, nothing happens. With exactly one
 * poisoned hero that hero is used directly, and with several the player picks a hero card.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ConvertPoisonEffectController : EffectController
    {
        public ConvertPoisonEffectController(GameController gameController, Effect effect, IEnumerable<Condition> conditions)
            : base(gameController, effect, conditions)
        {
        }

        public override void AfterAction(GameAction action)
        {
            int? amount = null;
            if (DoesGameActionMeetCondition(action, ActionTiming.After, ref amount))
            {
                DoEffect();
            }
        }

        public override void DoEffect()
        {
            IEnumerable<HeroCardController> heroesWithPoison = HeroCardControllers.Where(hcc => hcc.NumberOfPoisonTokens > 0);
            
            HeroCardController heroToConvert = null;
            
            // With zero poisoned heroes heroToConvert stays null, so the conversion below is
            // skipped.
            if (heroesWithPoison.Count() == 1)
            {
                heroToConvert = heroesWithPoison.First();
            }
            else if (heroesWithPoison.Count() > 1)
            {
                ActivateSelectCard(HeroCardControllersAsCardControllers, SelectCardsReason.ConvertingPoisonToWound, (activation) => ConvertPoisonToWoundResponse(activation.SelectedCard.ToHero()), null, null, true);
            }

            if (heroToConvert != null)
            {
                ConvertPoisonToWoundResponse(heroToConvert);
            }
        }

        private void ConvertPoisonToWoundResponse(HeroCardController hero)
        {
            // The damage is dealt in the response to the token removal, against the same hero the
            // token was taken from.
            AdjustPoisonTokensOnHero(
                hero,
                -1,
                MovePoisonTokensReason.Effect,
                movePoisonAction => TakeDamage(1, TakeDamageReason.Effect, hero)
            );
        }
    }
}

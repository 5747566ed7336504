/*
 * Lets the owner use one of their own skills without paying its dice cost. DoEffect offers every
 * active skill that has a cost die type and belongs to the owner hero. For the chosen skill its
 * pending activation is withdrawn, any dice already placed as payment go back to their owners'
 * dice pools, and the skill is used with the child effect run in its callback.
 */
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //SKILL MENU; USE SKILL WITHOUT SPENDING DICE:
    //you may use a single skill
    //without spending dice.
    public class UseSkillEffectController : EffectController
    {
        /// <summary>
        /// False so the child effect waits for the chosen skill to be used instead of running right
        /// after activations.
        /// </summary>
        public override bool DoChildEffectImmediatelyAfterActivations
        {
            get
            {
                return false;
            }
        }

        public UseSkillEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
        }

        public override void DoEffect()
        {
            // Skills with no cost die type are left out because they have nothing to waive.
            IEnumerable<SkillController> source =
                           from a in FindActivations<SkillActivation>((SkillActivation a) => a.SkillController.CostDieType.HasValue && a.SkillController.OwnerHeroCardController == OwnerHeroCardController)
                           select a.SkillController;
            ActivateSelectSkill(source, SelectSkillReason.UseSkillWithoutPaying, UseSkillWithoutPayingResponse, OwnerHeroCardController.ToEnumerable()); 
        }

        private void UseSkillWithoutPayingResponse(SelectSkillActivation activation)
        {
            SkillController selectedSkill = activation.SelectedSkill;
            if (selectedSkill != null)
            {
                // Without a matching activation the payment cleanup is skipped, but the skill is
                // still used below.
                SkillActivation skillActivation = FindActivations<SkillActivation>((SkillActivation a) => a.SkillController == selectedSkill).FirstOrDefault();
                if (skillActivation != null)
                {
                    Deactivate(skillActivation);
                    // Copied with ToList because moving dice out changes the payment location's
                    // dice.
                    foreach (Die item in skillActivation.SkillController.PaymentLocation.Dice.ToList())
                    {
                        // Each die goes to the pool of the hero that owns it, not necessarily the
                        // owner of this effect.
                        MoveDie(item, FindHeroCardController(item.OwnerHeroCard).DicePool, MoveDieReason.RemovingDieFromSkillPayment);
                    }
                }
                // The child effect runs from the callback, only after the skill has been used.
                UseSkill(selectedSkill, null, delegate
                {
                    DoChildEffect();
                });
            }
            else
            {
                // A null selection logs a warning and leaves the skill unused.
                Log.Warning("UseSkillEffectController.UseSkillWithoutPayingResponse() has returned a null SkillController.");
            }
        }
    }
}

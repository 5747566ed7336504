/*
 * Prevents one wound the first time each floor the owner would take damage from stairs tokens.
 * Before each action it checks that the owning skill is unused this floor; on a stairs-token
 * damage action it stores that action and uses the skill, and DoEffect then prevents one wound on
 * the stored action.
 */
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    //MISC.HIDDEN.UP:
    //the first time each floor you would take damage
    //from a stairs token,
    //prevent one wound.
    public class PreventStairsDamageEffectController : EffectController
    {
        /// <summary>
        /// Holds the damage action caught in BeforeAction so that DoEffect, run through UseSkill,
        /// knows which action to reduce.
        /// </summary>
        public TakeDamageAction TakeDamageAction
        {
            get;
            private set;
        }

        public PreventStairsDamageEffectController(GameController gameController, Effect effect) : base(gameController, effect)
        {
        }

        public override void BeforeAction(GameAction action)
        {
            // Using the skill marks it used for the floor, so later stairs damage on the same
            // floor passes untouched.
            if (!HasSkillBeenUsedThisFloor(OwnerSkillController))
            {
                if (IsTakeDamageAction(action, (TakeDamageAction a) => a.TakeDamageReason == TakeDamageReason.StairsTokens))
                {
                    TakeDamageAction = action as TakeDamageAction;
                    UseSkill(OwnerSkillController, null);
                }
            }
        }

        public override void DoEffect()
        {
            PreventWounds(TakeDamageAction, 1);
        }
    }
}

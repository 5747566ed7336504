/*
 * Plays the skill sound before a skill is used. Afterwards it marks the skill's view as used, when
 * one is found, and finishes processing at once without waiting.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class UseSkillActionView : GameActionView
    {
        public HeroesPanel HeroesPanel;

        public override void WillPerformAction(GameAction action)
        {
            EffectsHelper.PlayEffect("UseSkill");
        }

        public override void DidPerformAction(GameAction action)
        {
            var useSkillAction = action as UseSkillAction;

            var view = HeroesPanel.FindSkillView(useSkillAction.SkillBeingUsed);

            if (view != null)
            {
                view.ShowSkillUsed(true);
            }

            FinishProcessingGameAction(action);
        }
    }
}

/*
 * Puts each offered skill's view into selection mode. Clicking one gives that skill to the
 * activation and proceeds, and Deactivate cancels selection mode on every offered view.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectSkillActivationView : ActivationView
    {
        public HeroesPanel HeroesPanel;
        public DimmingPanel DimmingPanel;


        public override void Activate(Activation activation)
        {
            var selectSkill = activation as SelectSkillActivation;

            foreach (var skill in selectSkill.SkillChoices)
            {
                Debug.Log("Skill choice: " + skill);

                // Each choice needs a view in the heroes panel, since the result is used directly.
                var skillView = HeroesPanel.FindSkillView(skill);

                skillView.ConfigureWithSelectSkillActivation(selectSkill, () => {
                    // The lambda captures this iteration's skill, so each view reports its own
                    // choice.
                    selectSkill.GiveInfo(skill);
                    ProceedWithActivation(selectSkill);
                });
            }
        }

        public override bool Deactivate(Activation activation)
        {
            var selectSkill = activation as SelectSkillActivation;

            foreach (var skill in selectSkill.SkillChoices)
            {
                var skillView = HeroesPanel.FindSkillView(skill);

                skillView.CancelSelectSkillActivation();
            }

            return true;
        }
    }
}

/*
 * Drives a skill's own activation through its view, which proceeds the activation when the skill
 * is used. An enabled skill with a cost die type watches its hero's dice box, and a disabled one
 * is shown disabled. Outside the start-of-turn and place-dice states, the screen is dimmed and the
 * skill's canvas is sorted above it. Deactivate repeats the state check, so it only undoes this if
 * the state then is also outside those two.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
    public class SkillActivationView : ActivationView
    {
        public HeroesPanel HeroesPanel;
        public DimmingPanel DimmingPanel;

        public override void Activate(Activation activation)
        {
            var skillActivation = activation as SkillActivation;

            var skillView = HeroesPanel.FindSkillView(skillActivation.SkillController);

            skillView.ConfigureWithActivation(skillActivation, () => {
                this.ProceedWithActivation(activation);
            });


            // The dice box belongs to the skill's owning hero card; it is passed to the view both
            // for observing and for showing the enabled state.
            var diceBox = GameViewController.FindDiceBox(skillActivation.SkillController.OwnerHeroCardController);

            if (skillActivation.IsEnabled)
            {
                if (skillActivation.SkillController.CostDieType.HasValue)
                {
                    skillView.ObserveDiceBox(diceBox);
                }

                var stateType = skillActivation.GameController.CurrentStateController.StateType;

                if (stateType != StateType.StartOfTurn && stateType != StateType.UseSkillsPlaceDice)
                {
                    DimmingPanel.Show();

                    skillView.Canvas.overrideSorting = true;
                }
            } else
            {
                skillView.SetActivationEnabled(activation, false, diceBox);
            }
        }

        public override bool Deactivate(Activation activation)
        {
            var skillActivation = activation as SkillActivation;

            var skillView = HeroesPanel.FindSkillView(skillActivation.SkillController);

            skillView.CancelActivation(skillActivation);

            var diceBox = GameViewController.FindDiceBox(skillActivation.SkillController.OwnerHeroCardController);

            // Tied only to the cost die type, not to whether the activation was enabled when
            // Activate ran.
            if (skillActivation.SkillController.CostDieType.HasValue)
            {
                skillView.StopObservingDiceBox(diceBox);
            }


            var stateType = skillActivation.GameController.CurrentStateController.StateType;

            if (stateType != StateType.StartOfTurn && stateType != StateType.UseSkillsPlaceDice)
            {
                DimmingPanel.Hide();

                skillView.Canvas.overrideSorting = false;
            }

            return true;
        }

        /// <summary>
        /// Re-applies the enabled state on the existing view with the hero's current dice box;
        /// dimming and sorting are left as they are.
        /// </summary>
        public override void SetEnabled(Activation activation, bool enabled)
        {
            var skillActivation = activation as SkillActivation;
            var skillView = HeroesPanel.FindSkillView(skillActivation.SkillController);
            var diceBox = GameViewController.FindDiceBox(skillActivation.SkillController.OwnerHeroCardController);

            skillView.SetActivationEnabled(activation, enabled, diceBox);
        }
    }
}

/*
 * Carries out a hero's use of a skill. The live constructor stores the skill, its payment dice and
 * a response. The flow constructor rebuilds the action from recorded flow info, leaving the
 * payment dice unset, and its DoAction overload replays through the skill. DoAction picks which
 * effect to run, either directly or by letting a hero choose between the parent effect and its
 * child, and records flow info and a journal entry when the model skill is found. While the action
 * runs, the skill points back to it; AfterAction clears that link. The action counts as resolved
 * once neither it nor the skill has pending activations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class UseSkillAction : GameAction
    {
        /// <summary>
        /// Derived from the skill, so it is only valid once SkillBeingUsed is set.
        /// </summary>
        public HeroCardController HeroUsingSkill { get { return this.SkillBeingUsed.OwnerHeroCardController; } }
        public SkillController SkillBeingUsed { get; private set; }
        public IEnumerable<DieCombo> PaymentDieCombos { get; private set; }

        public UseSkillAction(GameController gameController, Model.Game game, BaseController source, SkillController skill, IEnumerable<DieCombo> paymentDice, Action<GameAction> response)
            : base(gameController, game, source)
        {
            this.SkillBeingUsed = skill;
            this.PaymentDieCombos = paymentDice;
            this.AddResponse(response);
        }

        public UseSkillAction(GameController gameController, Model.Game game, Model.FlowInfo flowInfo)
            : base(gameController, game, flowInfo)
        {
            this.SkillBeingUsed = this.FindSkillController(flowInfo.Skill);
        }

        public override void DoAction()
        {
            // Find the skill card underlying the SkillController that was applying...
            Model.Skill skill = this.FindSkill(this.SkillBeingUsed);

            // A missing model skill is logged but the effect still runs; only the flow info and
            // the journal entry are skipped.
            if (skill != null)
            {
                //Set the flow infos for this action if this skill is having its own flow representation...
                this.FlowInfo = this.Game.AddUseSkillFlowInfo(skill, skill);
            }
            else
            {
                Log.Warning("UseSkillAction.DoAction(): Could not find Model object for Skill: " + this.SkillBeingUsed.Title);
            }

            // Determine the chosen effect, or ask the hero to choose between the effect and its child if need be...
            List<EffectController> effectCandidates = new List<EffectController> { this.SkillBeingUsed.EffectController };
            // Under the ParentOrChild policy, the candidates are the child effects that can be
            // enabled now, with the parent appended last if it can be too. One child enabled and
            // the parent not gives one candidate, run directly; both enabled gives two, and a
            // choice.
            if (this.SkillBeingUsed.EffectController.ChildEffectPolicy == ChildEffectPolicy.ParentOrChild)
            {
                effectCandidates = this.SkillBeingUsed.EffectController.ChildEffectControllers.Where(ec => ec.CanBeEnabledNow()).ToList();

                if (this.SkillBeingUsed.EffectController.CanBeEnabledNow())
                {
                    // The parent effect is placed at the end of the valid candidates list to make up correct order of child effects first and then the parent.
                    effectCandidates.Add(this.SkillBeingUsed.EffectController);
                }
            }

            // Any count other than one, including zero, takes the choice branch. That branch
            // offers the parent and its ChildEffectController rather than the filtered candidates.
            if (effectCandidates.Count() == 1)
            {
                EffectController chosenEffectController = effectCandidates.First();

                // Evoke review opportunity back to the Hero whose die mechanic we used to cover the cost of
                // using the skill in the first place...
                this.SkillBeingUsed.SetSourceUseSkillAction(this);
                chosenEffectController.SetPaymentDice(this.PaymentDieCombos);

                this.DoEffect(chosenEffectController, null);
            }
            else
            {
                // All activations are disabled while the choice is pending and re-enabled by the
                // selection response.
                this.DisableActivations(a => true);

                // The partner decides only when both parent and child effects name the partner as
                // beneficiary; otherwise the skill's owner decides.
                HeroCardController beneficiaryHero = this.SkillBeingUsed.EffectController.Beneficiary.HasValue &&
                                                     this.SkillBeingUsed.EffectController.Beneficiary.Value == Beneficiary.Partner &&
                                                     this.SkillBeingUsed.EffectController.ChildEffectController.Beneficiary.HasValue &&
                                                     this.SkillBeingUsed.EffectController.ChildEffectController.Beneficiary.Value == Beneficiary.Partner
                                                   ? this.GameController.FindPartner(this.SkillBeingUsed.OwnerHeroCardController)
                                                   : this.SkillBeingUsed.OwnerHeroCardController;

                this.SkillBeingUsed.SetSourceUseSkillAction(this);
                // Both effects receive the payment dice because either may be chosen.
                this.SkillBeingUsed.EffectController.SetPaymentDice(this.PaymentDieCombos);
                this.SkillBeingUsed.EffectController.ChildEffectController.SetPaymentDice(this.PaymentDieCombos);

                List<EffectChoice> choices = new List<EffectChoice>();
                // The parent is offered as choice 0 and the child as choice 1.
                choices.Add(new EffectChoice(this.SkillBeingUsed.EffectController.ToOutputString(), () => this.SkillBeingUsed.EffectController.DoEffect(), 0));
                choices.Add(new EffectChoice(this.SkillBeingUsed.EffectController.ChildEffectController.ToOutputString(), () => this.SkillBeingUsed.EffectController.ChildEffectController.DoEffect(), 1));

                this.ActivateSelectEffect(this.SkillBeingUsed, choices, new HeroCardController[] { beneficiaryHero },
                    new Action<SelectEffectActivation>((a) =>
                    {
                        this.EnableActivations(a2 => true);
                    }));
            }

            // Send Effects Reference journal entry...
            if (skill != null)
            {
                this.Journal.RecordUseSkillEntry(this.Game, skill);
            }
        }

        public override void DoAction(FlowInfo flowInfo)
        {
            this.SkillBeingUsed.UseSkill(flowInfo);
        }

        protected override void AfterAction()
        {
            if (this.SkillBeingUsed != null)
                this.SkillBeingUsed.SetSourceUseSkillAction(null);
        }

        public override Boolean IsResolved()
        {
            // Pending activations belonging to either this action or the skill keep it unresolved.
            return !this.HasActivations(this) && !this.HasActivations(this.SkillBeingUsed);
        }

        public override String ToFriendlyString()
        {
            return HeroUsingSkill.Title + " used the " + SkillBeingUsed.Title + " skill! (" + SkillBeingUsed.Body + ")";
        }

        public override Boolean ShouldSaveAfterAction()
        {
            return this.IsCurrentState(StateType.UseSkillsPlaceDice);
        }

        public override String ToString()
        {
            return String.Format("[UseSkillAction: HeroUsingSkill={0}, SkillBeingUsed={1}, PaymentDieCombos={2}]", this.HeroUsingSkill, this.SkillBeingUsed, this.PaymentDieCombos);
        }
    }
}

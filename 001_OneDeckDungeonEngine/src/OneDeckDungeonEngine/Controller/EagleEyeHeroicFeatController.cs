using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra;
using System.Linq.Expressions;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Defines the behaviour for the Eagle Eye heroic feat.
    /// </summary>
    public class EagleEyeHeroicFeatController : HeroicFeatController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:EagleEyeHeroicFeatController"/> class.
        /// </summary>
        /// <param name="gameController">Game controller.</param>
        /// <param name="feat">The HeroicFeat associated with the controller.</param>
        public EagleEyeHeroicFeatController(GameController gameController, HeroicFeat feat) 
            : base(gameController, feat)
        {
        }


        //------------------------------------------------------- Effect -------------------------------------------
        #region Effect

        /// <summary>
        /// Activates the effect, offering a choice of how much time to spend when there is a single hero.
        /// </summary>
        public override void DoEffect()
        {
            // Only a lone hero is offered the larger option; with more heroes the two-time option
            // runs directly.
            if (NumberOfHeroes == 1)
            {
                List<EffectChoice> choices = new List<EffectChoice>();

                // The third argument is the choice index; IsEffectLimitedByAvailableDice treats
                // index 1 as the three-dice option.
                choices.Add(new EffectChoice("{Time}{Time}{Arrow}{RollHeroic}{RollHeroic}", new Action(() => DoEffect(0)), 0));
                choices.Add(new EffectChoice("{Time}{Time}{Time}{Time}{Arrow}{RollHeroic}{RollHeroic}{RollHeroic}", new Action(() => DoEffect(1)), 1));

                ActivateSelectEffect(this, choices, DecisionMakers);
            }
            else
            {
                DoEffect(0);
            }
        }

        /// <summary>
        /// Spends time to roll heroic dice according to the chosen option.
        /// </summary>
        /// <param name="index">The index of the chosen option.</param>
        public override void DoEffect(int index)
        {
            // Index 0 spends 2 time for 2 heroic dice; any other index spends 4 time for 3.
            int timeToSpend = index == 0 ? 2 : 4;
            int minimumDice = index == 0 ? 2 : 3;

            SpendTimeToRollDice(timeToSpend, minimumDice, DieType.Heroic, true);
        }

        /// <summary>
        /// Acts the FlowInfo from the child (SpendTimeToRoll&lt;x&gt;Dice).
        /// </summary>
        /// <param name="flowInfo">Flow info.</param>
        public override void DoEffect(FlowInfo flowInfo)
        {
            FlowInfo childFlowInfo = flowInfo.ChildFlowInfo;
            
            if (childFlowInfo != null && childFlowInfo.IsRollDice)
            {
                List<GameAction> actions = new List<GameAction>();
                // The roll action is listed before the discard is selected from the same dice.
                actions.Add(RollDice(childFlowInfo, false));

                // This picks the lowest current value, and the first in order on a tie; every die
                // must have CurrentValue set or .Value throws.
                IEnumerable<Die> dieToDiscard = childFlowInfo.Dice.OrderBy((Die d) => d.CurrentValue.Value).Take(1);

                this.SelectDieToDiscard(childFlowInfo.Dice, actions, dieToDiscard);
            }
        }

        /// <summary>
        /// Determines whether this instance is effect limited by available dice.
        /// </summary>
        /// <returns><c>true</c> if this instance is effect limited by available dice; otherwise, <c>false</c>.</returns>
        /// <param name="activation">Activation.</param>
        /// <param name="choiceIndex">Choice index.</param>
        public override bool IsEffectLimitedByAvailableDice(Activation activation, int? choiceIndex = null)
        {
            // If we are activating the HeroicFeat for 1 hero
            if (IsHeroicFeatActivation(activation, a => a.HeroicFeatController == this))
            {
                // Is the effects limited by available dice?
                if (FindAvailableDice(d => d.IsHeroic()).Count() < 2)
                {
                    // Fewer than two available heroic dice limits even the smaller option.
                    return true;
                }
            }
            // Else, if we are activating the HeroicFeat effect again for 2 heroes
            else if (IsSelectEffectActivation(activation, a => a.SourceEffectController == this) && choiceIndex.HasValueEqualTo(1))
            {
                // Is the effects limited by available dice?
                if (FindAvailableDice(d => d.IsHeroic()).Count() == 2)
                {
                    // Choice 1 needs three dice, so exactly two available reports it as limited;
                    // any other count falls through to the base check.
                    return true;
                }
            }

            return base.IsEffectLimitedByAvailableDice(activation, choiceIndex);
        }

        #endregion      
    }
}

/*
 * Moves the dice the game controller picks for a hero into that hero's dice pool, then optionally
 * adds bonus heroic dice from the general supply. Every moved die is recorded in DiceGathered,
 * which the friendly string lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Moves dice from the general supply to the hero's dice pool.
    /// </summary>
    public class GatherDiceAction : GameAction
    {
        public HeroCardController HeroCardGatheringDice { get; private set; }
        private List<Die> _diceGathered;
        public IEnumerable<Die> DiceGathered
        {
            get
            {
                return _diceGathered;
            }
        }
        public int NumberOfBonusHeroicDiceToGather { get; private set; }


        public GatherDiceAction(GameController gameController, Game game, BaseController source, HeroCardController hero, int numberOfBonusHeroicDiceToGain)
            : base(gameController, game, source)
        {
            this.HeroCardGatheringDice = hero;
            this.NumberOfBonusHeroicDiceToGather = numberOfBonusHeroicDiceToGain;
            _diceGathered = new List<Die>();
        }

        public override void DoAction()
        {
            // Determine the number of dice modifier.
            bool maximizeDice = true;
            // maximizeDice starts as true and is passed by reference to the game controller, but
            // its value after the call is not read here.
            IEnumerable<Die> diceToGather = GameController.GetDiceToGatherForHero(HeroCardGatheringDice, ref maximizeDice);
            MoveDice(diceToGather, HeroCardGatheringDice.DicePool, MoveDieReason.GatheringDice, true);
            // Recording happens after the move, so DiceGathered lists the controller-chosen dice
            // first, followed by any bonus dice.
            _diceGathered.AddRange(diceToGather);

            // Also gather any bonus heroic dice.
            if (NumberOfBonusHeroicDiceToGather > 0)
            {
                IEnumerable<Die> supply = GeneralSupply.FindHeroicDice();
                GatherDice(supply, NumberOfBonusHeroicDiceToGather);
            }
        }

        /// <summary>
        /// Gather the indicated number of dice from the given supply.
        /// </summary>
        private void GatherDice(IEnumerable<Die> supply, int numberOfDice)
        {
            // Takes the first dice in supply order, capped by how many exist. For example, asking
            // for 3 bonus heroic dice when the supply holds 2 gathers just those 2, and an empty
            // supply gathers none.
            int diceToGather = Math.Min(numberOfDice, supply.Count());
            // The loop indexes this copied list, so dice leaving the supply during the loop don't
            // shift the positions being read.
            var diceToChoose = supply.ToList();

            for (int i = 0; i < diceToGather; i++)
            {
                var die = diceToChoose.ElementAt(i);

                this.MoveDie(die, HeroCardGatheringDice.DicePool, MoveDieReason.GatheringDice);

                _diceGathered.Add(die);
            }
        }

        public override string ToFriendlyString()
        {
            return "Gathered dice for " + HeroCardGatheringDice.Title + ": " + DiceGathered.ToCommaList(dc => dc.ToFriendlyString());
        }
    }
}

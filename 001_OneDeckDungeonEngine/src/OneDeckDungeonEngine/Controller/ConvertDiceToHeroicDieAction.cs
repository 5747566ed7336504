/*
 * Turns a required number of dice into one heroic die. The activation receives the dice from the
 * view through GiveInfo and checks them. On DoActivation it settles which hero gets the result,
 * asking for a card selection only when several heroes own the chosen dice. The action then finds
 * a heroic die: from the general supply, among the converted dice, or by first discarding one. It
 * returns the converted dice to the supply and moves the heroic die, set to their lowest value,
 * into that hero's pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ConvertDiceToHeroicDieActivation : Activation
    {
        public Int32 NumberOfDiceRequiredForConversion { get; private set; }

        public IEnumerable<Die> DiceToConvert { get; private set; }

        public Die ConvertedHeroicDie { get; private set; }

        public ConvertDiceToHeroicDieActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, Int32 numberOfDiceRequired)
            : base(gameController, source, decisionMakers, null, false, true)
        {
            this.NumberOfDiceRequiredForConversion = numberOfDiceRequired;
        }

        /// <summary>
        /// Enabled only when the base rules allow it and a heroic die can be had, either already in
        /// the general supply or by discarding one of the discardable dice.
        /// </summary>
        public override Boolean ShouldBeEnabledNow(Func<Object, Boolean> criteria = null)
        {
            if (!base.ShouldBeEnabledNow())
                return false;

            if (this.GeneralSupply.FindDiceAtLocation(d => d.IsHeroic(null)).Count() > 0)
                return true;

            if (this.FindDiscardableDice(d => d.IsHeroic(null)).Count() > 0)
                return true;

            return false;
        }

        public Boolean IsValidDieForConversion(Die die)
        {
            // Dice still committed to covering an armor box or paying for a skill cannot be
            // converted.
            if (die.MustCoverArmorBox || die.MustSpendOnSkill)
                return false;
            
            return true;
        }

        public void GiveInfo(IEnumerable<Die> diceToConvert)
        {
            // Verify the given dice.
            if (diceToConvert.Any(d => d == null))
            {
                // Each failed check logs and returns without touching DiceToConvert, so a
                // previously accepted set stays in place.
                Log.Warning("View called ConvertDiceToHeroicDieActivation.GiveInfo() but some of the dice were null!");
                return;
            }
            else if (diceToConvert.Count() != this.NumberOfDiceRequiredForConversion)
            {
                Log.Warning("View called ConvertDiceToHeroicDieActivation.GiveInfo() with a number of dice that was more or less than the number required! (Number Required: " + this.NumberOfDiceRequiredForConversion + ", Number Given: " + diceToConvert.Count() + ").");
                return;
            }
            else if (diceToConvert.Any(d => !this.IsValidDieForConversion(d)))
            {
                Log.Warning("View called ConvertDiceToHeroicDieActivation.GiveInfo() but at least one of the dice provided is not allowed to be used for conversion.");
                return;
            }

            this.DiceToConvert = diceToConvert;
        }

        public override void DoActivation()
        {
            //Verify the given dice.
            if ((this.DiceToConvert != null) && (this.DiceToConvert.Count() == this.NumberOfDiceRequiredForConversion))
            {
                // Picks the receiving hero: the only hero in a one-hero game. Otherwise it takes
                // the single owner of all the dice when no selection was made, or the selected
                // card when it is a hero. In any other case the hero stays null, and a
                // ConvertDiceToHeroicDieAction given a null hero skips its conversion step.
                Action<SelectCardActivation> response = delegate(SelectCardActivation a)
                {
                    // Default to the only hero.
                    HeroCardController heroCardController = null;

                    if (this.NumberOfHeroes == 1)
                    {
                        heroCardController = this.OnePlayerHero;
                    }
                    else
                    {
                        // If there was no selection but there was only 1 hero owner...
                        if (a == null && this.DiceToConvert.Select(d => d.OwnerHeroCard).Distinct().Count() == 1)
                        {
                            heroCardController = this.FindHeroCardController(this.DiceToConvert.First().OwnerHeroCard);
                        }
                        // If otherwise there was a selection, but it is a hero card...
                        else if (a != null && a.SelectedCard is HeroCardController)
                        {
                            heroCardController = a.SelectedCard as HeroCardController;
                        }
                    }

                    ConvertDiceToHeroicDieAction cdthda = this.ConvertDiceToHeroicDie(this.DiceToConvert, heroCardController);
                    this.ConvertedHeroicDie = cdthda.ConvertedHeroicDie;
                };

                // If there are multiple heroes using the dice given...
                if (this.NumberOfHeroes > 1 && this.DiceToConvert.Select(d => d.OwnerHeroCard).Distinct().Count() > 1)
                {
                    this.ActivateSelectCard(this.HeroCardControllersAsCardControllers, SelectCardsReason.HeroToGetConvertedHeroicDie, response, null, null, true);
                }
                else
                {
                    response(null);
                }
            }
            else
            {
                Log.Warning("View called ConvertDiceToHeroicDieActivation.Proceed() but the DiceToConvert was null or one of the provided dice was invalid.");
            }
        }

        public override String ToFriendlyString()
        {
            return "Convert 2 dice to 1 Heroic die.";
        }
    }

    public class ConvertDiceToHeroicDieAction : GameAction
    {
        public IEnumerable<Die> DiceBeingConverted { get; private set; }

        public Die ConvertedHeroicDie { get; private set; }

        public HeroCardController HeroReceivingDie { get; private set; }


        public ConvertDiceToHeroicDieAction(GameController gameController, Model.Game game, BaseController source, IEnumerable<Die> diceToConvert, HeroCardController heroReceivingDie)
            : base(gameController, game, source)
        {
            this.DiceBeingConverted = diceToConvert;
            this.HeroReceivingDie = heroReceivingDie;
        }

        public override void DoAction()
        {
            // A heroic die already in the supply is taken first. Failing that, a heroic die among
            // the dice being converted is used, so no discard is needed.
            this.ConvertedHeroicDie = this.GeneralSupply.FindHeroicDice().Union(DiceBeingConverted.Where(d => d.IsHeroic())).FirstOrDefault();

            if (this.ConvertedHeroicDie != null)
            {
                this.DoConversion();
                return;
            }

            // With no heroic die at hand, one discardable heroic die is discarded and the
            // conversion continues in the callback. The heroic die is then looked up again in the
            // general supply.
            var validDice = this.FindDiscardableDice(d => d.IsHeroic());
            this.DiscardDiceThenDoAction(validDice, (d) => this.DiscardHeroicDieThenDoConversion(d.FirstOrDefault()), 1, 1);
        }

        private void DiscardHeroicDieThenDoConversion(Die die)
        {
            this.DiscardDie(die);
            this.ConvertedHeroicDie = this.GeneralSupply.FindHeroicDice().FirstOrDefault();
            this.DoConversion();
        }

        private void DoConversion()
        {
            if (this.ConvertedHeroicDie != null && this.HeroReceivingDie != null)
            {
                // The heroic die takes the lowest value among the converted dice: dice showing 5
                // and 2 give a heroic die of 2. Every converted die needs a current value here, or
                // reading Value throws.
                Int32 heroicValue = this.DiceBeingConverted.OrderBy(d => d.CurrentValue.Value).Select(d => d.CurrentValue.Value).First();

                // The value is read before the dice go back to the supply. If the heroic die was
                // one of the converted dice, it returns with them and is then moved on to the
                // hero's pool with its new value.
                this.MoveDice(this.DiceBeingConverted, this.GeneralSupply, MoveDieReason.ReturningToGeneralSupply, notifyEffects: true);

                // SetValue of the converted heroic die.
                this.ConvertedHeroicDie.SetValue(heroicValue);

                this.MoveDie(this.ConvertedHeroicDie, this.HeroReceivingDie.DicePool, MoveDieReason.ConvertingToHeroicDie);
            }
        }

        public override String ToFriendlyString()
        {
            return this.DiceBeingConverted.ToCommaList(false, false, null, d => d.ToFriendlyString()) + " become a " + (this.ConvertedHeroicDie == null ? "heroic die" : this.ConvertedHeroicDie.ToFriendlyString()) + "!";
        }

        public override Boolean ShouldSaveAfterAction()
        {
            return this.IsCurrentState(StateType.UseSkillsPlaceDice);
        }
    }
}

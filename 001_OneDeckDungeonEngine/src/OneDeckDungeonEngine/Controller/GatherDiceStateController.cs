/*
 * Gathers the heroes' dice before rolling. With one hero it gathers right away, including the
 * level's bonus heroic dice. With two heroes it may open card selections: one for which hero
 * gathers first (only when CanGatherAllDice is false) and one per bonus heroic die for who gets
 * it. Each answer goes to GatherDiceResponse, which moves a heroic die from the general supply
 * when needed. Once the first hero is known and no bonus-die selection is still active, it gathers
 * both heroes in the chosen order. Resuming from a saved game starts nothing, and the next state
 * is always RollDice.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class GatherDiceStateController : StateController
	{
        #region Properties

        /// <summary>
        /// Null means the first gatherer has not been chosen yet. It is reset on every fresh run,
        /// defaults to OnePlayerHero when all dice can be gathered, and is set from a selection
        /// otherwise.
        /// </summary>
        private HeroCardController _heroToGatherFirst
        {
            get;
            set;
        }

		#endregion

		public GatherDiceStateController(GameController gameController, State state)
			: base(gameController, state)
		{

		}

		public override void RunState(bool fromSavedGame)
		{
            if (!fromSavedGame)
            {
                _heroToGatherFirst = null;

                // Special case for one player mode.
                if (NumberOfHeroes == 1)
                {
                    // One hero takes the bonus heroic dice as part of gathering. In the two-hero
                    // path they are handed out one die per selection instead.
                    GatherDice(OnePlayerHero, CurrentLevelController.NumberOfBonusHeroicDice);
                }
                else
                {
                    _heroToGatherFirst = OnePlayerHero;
                    bool go = true;
                    List<SelectCardActivation> activations = new List<SelectCardActivation>();
                    if (!CanGatherAllDice())
                    {
                        _heroToGatherFirst = null;
                        go = false;
                        // The predicate matches potion activations whose potion identifier is
                        // Healing.
                        activations.Add(ActivateSelectCard(HeroCardControllersAsCardControllers, SelectCardsReason.HeroToGatherDiceFirst, GatherDiceResponse, null, a =>
                        {
                            return a is PotionActivation && (a as PotionActivation).PotionController.Identifier == "Healing";
                        }, true));
                    }
                    if (CurrentLevelController.NumberOfBonusHeroicDice > 0)
                    {
                        go = false;
                        for (int i = 0; i < CurrentLevelController.NumberOfBonusHeroicDice; i++)
                        {
                            activations.Add(ActivateSelectCard(HeroCardControllersAsCardControllers, SelectCardsReason.HeroToGetBonusHeroicDie, GatherDiceResponse, null, a =>
                            {
                                // Besides Healing potions, this predicate matches any selection
                                // held in the captured activations list. That list keeps growing
                                // as the loop adds entries, so later checks see every selection
                                // created in this run.
                                return a is PotionActivation && (a as PotionActivation).PotionController.Identifier == "Healing" || a is SelectCardActivation && activations.Contains((SelectCardActivation)a);
                            }, true));
                        }
                    }

                    // go stays true only when no selection was opened. In that case the response
                    // is called directly with null. Example: two heroes, all dice gatherable and 0
                    // bonus dice means both selection checks fail, _heroToGatherFirst is
                    // OnePlayerHero, and OnePlayerHero gathers first.
                    if (go)
                    {
                        GatherDiceResponse(null);
                    }
                }
            }
		}

        private void GatherDiceResponse(SelectCardActivation activation)
        {
            // A first-gatherer answer is accepted only while none is set, so a later answer can't
            // replace it.
            if (DidSelectHeroToGatherFirst(activation))
            {
                _heroToGatherFirst = activation.SelectedCard.ToHero();
            }

            if (DidSelectHeroToGetBonusHeroicDie(activation))
            {
                HeroCardController hcc = (HeroCardController)activation.SelectedCard;
                // If the general supply has no heroic die, the pick is used up and no die moves.
                Die die = GeneralSupply.FindHeroicDice().FirstOrDefault();
                if (die != null)
                {
                    MoveDie(die, hcc.DicePool, MoveDieReason.GetBonusHeroicDie, null);
                }
            }

            // Every callback rechecks readiness, so gathering runs on whichever answer completes
            // the requirements.
            if (IsReadyToGatherDice())
            {
                if (_heroToGatherFirst == OnePlayerHero)
                {
                    // 0 bonus dice here, because in this path bonus heroic dice have already been
                    // moved one by one through the selections.
                    GatherDice(OnePlayerHero, 0);
                    GatherDice(TwoPlayerHero, 0);
                }
                else
                {
                    GatherDice(TwoPlayerHero, 0);
                    GatherDice(OnePlayerHero, 0);
                }
            }
        }

        private bool DidSelectHeroToGatherFirst(SelectCardActivation activation)
        {
            return _heroToGatherFirst == null && activation != null && activation.SelectCardReason == SelectCardsReason.HeroToGatherDiceFirst;
        }

        private bool DidSelectHeroToGetBonusHeroicDie(SelectCardActivation activation)
        {
           return activation != null && activation.SelectCardReason == SelectCardsReason.HeroToGetBonusHeroicDie;
        }

        private bool IsReadyToGatherDice()
        {
            // Ready means the first gatherer is set and IsActivated reports no
            // HeroToGetBonusHeroicDie selection still active.
            return _heroToGatherFirst != null && !IsActivated<SelectCardActivation>(a => a.SelectCardReason == SelectCardsReason.HeroToGetBonusHeroicDie);
        }

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.RollDice);
		}
        
		public override string ToFriendlyString()
		{
			return "Heroes gather their dice to prepare for battle or to overcome the peril.";
		}
	}
}

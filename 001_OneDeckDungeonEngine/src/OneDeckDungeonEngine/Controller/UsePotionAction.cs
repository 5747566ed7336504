using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class UsePotionAction : GameAction
    {
        /// <summary>
        /// The Potion that is being used.
        /// </summary>
        public PotionController PotionBeingUsed { get; private set; }

        /// <summary>
        /// If the Potion is being used automatically (through an automation rule).
        /// </summary>
        /// <value><c>true</c> if this instance is being used automatically; otherwise, <c>false</c>.</value>
        public bool IsBeingUsedAutomatically { get; private set; }

        /// <summary>
        /// If set, the hero that is using the potion.
        /// </summary>
        public HeroCardController HeroUsingPotion { get; private set; }

        /// <summary>
        /// If set, the heroic feat that provided the potion token. Only used during automation and continuing from start states.
        /// </summary>
        public HeroicFeatController HeroicFeatProvidingPotionToken { get; private set; }

        /// <summary>
        /// Use a potion, possibly automatically.
        /// </summary>
        public UsePotionAction(GameController gameController, Game game, BaseController source, PotionController potion, bool isAutomatic)
            : base(gameController, game, source)
        {
            PotionBeingUsed = potion;
            IsBeingUsedAutomatically = isAutomatic;
        }

        /// <summary>
        /// Handle creating the UsePotionAction when the state is being continued from an existing effect
        /// stored in some FlowInfo state.
        /// </summary>
        public UsePotionAction(GameController gameController, Game game, FlowInfo flowInfo)
            : base(gameController, game, flowInfo)
        {
            // IsBeingUsedAutomatically stays false for restored actions.
            PotionBeingUsed = FindPotionController(flowInfo.Potion);
        }

        public override void DoAction()
        {
            // Beneficiary order: the potion's fixed hero first, then a player choice when several
            // heroes exist, then the only hero. Otherwise the potion is not used and only a
            // warning is logged.
            if (PotionBeingUsed.AutomaticBeneficiaryHero != null)
            {
                UsePotion(PotionBeingUsed.AutomaticBeneficiaryHero);
            }
            else if (PotionBeingUsed.RequiresBeneficiaryHero && NumberOfHeroes > 1)
            {
                // The potion is used later, in the selection callback, not within DoAction.
                ActivateSelectCard(HeroCardControllersAsCardControllers, SelectCardsReason.HeroToUsePotion, (a) => UsePotion(a.SelectedCard.ToHero()), null, null, !IsBeingUsedAutomatically);
            }
            else if (NumberOfHeroes == 1)
            {
                UsePotion(OnePlayerHero);
            }
            else
            {
                Log.Warning("UsePotionAction was called, but could not infer which hero will use the potion!: " + this);
            }
        }

        private void UsePotion(HeroCardController hero)
        {
            this.HeroUsingPotion = hero;
            Potion potion = FindPotion(PotionBeingUsed);
            if (potion != null)
            {
                // The flow info lets a saved game resume this use through DoAction(FlowInfo). With
                // no model, none is recorded and the potion is still used.
                FlowInfo = Game.AddUsePotionFlowInfo(null, potion);
            }
            else
            {
                Log.Warning("UsePotionAction.DoAction(): Could not find Model object for Potion: " + PotionBeingUsed.Title);
            }

            // Determine if a Heroic Feat has potion tokens
            IEnumerable<HeroicFeatController> feats = FindHeroicFeatControllers(hfc => hfc.NumberOfStoredPotionTokens > 0);
            // Automatic use never draws from a feat. It always goes straight to the party's
            // tokens.
            if (feats.Count() > 0 && !IsBeingUsedAutomatically)
            {
                // With no party tokens, the single feat holding tokens is used without asking.
                if (NumberOfPotionTokens <= 0)
                {
                    if (feats.Count() == 1)
                    {
                        // For now, just assume we use the one we have.
                        HeroicFeatController feat = feats.First();
                        AdjustTokensAndUsePotion(hero, potion, feat);
                    }
                    else
                    {
                        // With more than one such feat, the potion is not used at all.
                        Log.Error("We have more than 1 HeroicFeat that has potion tokens, but this is not supported becaue it shouldn't be possible yet!");
                    }
                }
                else
                {
                    if (feats.Count() == 1)
                    {
                        HeroicFeatController feat = feats.First();

                        // If we have some potion tokens and a heroic feat with potion tokens, let's ask the player if they want to use the potion token or the potion.
                        DisableActivations(a => true);
                        ActivateContinue(true, ContinueReason.SkipUseHeroicFeat, (a) => SkipUseHeroicFeatResponse(hero, potion, null));
                        ActivateHeroicFeat(feat, HeroicFeatReason.UsePotionToken, (a) => SkipUseHeroicFeatResponse(hero, potion, feat));
                    }
                    else
                    {
                        Log.Error("We have more than 1 HeroicFeat that has potion tokens, but this is not supported becaue it shouldn't be possible yet!");
                    }
                }
            }
            else
            {
                AdjustTokensAndUsePotion(hero, potion, null);
            }
        }

        /// <summary>
        /// PART 2 (optional): This function is the response to a selection or a skip from the above Activation items used in UsePotion().
        /// 
        /// This will adjust the potion tokens (on the feat, if one was chosen) and "Use Potion".
        /// </summary>
        private void SkipUseHeroicFeatResponse(HeroCardController hero, Potion potion, HeroicFeatController feat)
        {
            // Clears both choice activations raised by this action before going on.
            Deactivate(a => a.Source == this);
            AdjustTokensAndUsePotion(hero, potion, feat);
            EnableActivations(a => true);
        }

        private void AdjustTokensAndUsePotion(HeroCardController hero, Potion potion, HeroicFeatController feat)
        {
            this.HeroicFeatProvidingPotionToken = feat;
            // One token is taken, from the feat when one is given, otherwise from the party.
            AdjustPotionTokens(-1, feat);
            // The source action is set only for the duration of UsePotion, then cleared.
            PotionBeingUsed.SetSourceUsePotionAction(this);
            PotionBeingUsed.UsePotion(this, hero);
            if (potion != null)
            {
                Journal.RecordUsePotionEntry(Game, potion);
            }
            PotionBeingUsed.SetSourceUsePotionAction(null);
        }

        /// <summary>
        /// Used to continue a game state from a save. This is usually not done in normal play.
        /// </summary>
        public override void DoAction(FlowInfo flowInfo)
        {
            PotionBeingUsed.UsePotion(flowInfo);
        }

        public override bool IsResolved()
        {
            // Not resolved while the potion itself still has activations.
            return base.IsResolved() && !HasActivations(PotionBeingUsed);
        }

        public override string ToFriendlyString()
        {
            return "The party used the " + PotionBeingUsed.Title + " potion!";
        }

        public override bool ShouldSaveAfterAction()
        {
            // A save is requested only when the current state is UseSkillsPlaceDice.
            return IsCurrentState(StateType.UseSkillsPlaceDice);
        }
    }
}

using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for a heroic feat on a hero card. Its text depends on the card side showing, and
    /// it owns a storage location for dice, items and potion tokens.
    /// </summary>
    public class HeroicFeatController : EffectController, ILimitEncounterTypes
    {
        protected HeroicFeat HeroicFeat { get { return (HeroicFeat)Effect; } }

        /// <summary>
        /// This is the HeroCardController that this heroic feat is a part of.
        /// </summary>
        public HeroCardController HeroCardController { get { return (HeroCardController)OwnerCardController; } }

        public override string Body
        {
            get
            {
                // Side 1 shows the one-player text and side 2 the two-player text. Any other side
                // returns null, so ToFriendlyString needs side 1 or 2.
                if (HeroCardController.CardSide == 1)
                {
                    return HeroicFeat.BodyOnePlayer;
                }

                if(HeroCardController.CardSide == 2)
                {
                    return HeroicFeat.BodyTwoPlayers;
                }

                return null;
            }
        }

        public bool OmitPrefix { get { return HeroicFeat.OmitPrefix; } }

        /// <summary>
        /// This is the storage location of this heroic feat, where dice, items and potion tokens can be placed.
        /// </summary>
        public LocationController Storage { get; private set; }

        public IEnumerable<EncounterType> EncounterTypes { get { return HeroicFeat.EncounterTypes; } }

        public bool IsUsableInCombat { get { return EncounterTypes.Contains(EncounterType.Combat); } }

        public bool IsUsableInPeril { get { return EncounterTypes.Contains(EncounterType.Peril); } }

        public virtual bool IsUsableInBossFight { get { return false; } }

        /// <summary>
        /// This is used to indicate that a heroic feat can only be used in boss fights, i.e. Runic Strike.
        /// </summary>
        public bool IsUsableInBossFightOnly { get { return false; } }

        /// <summary>
        /// This is how many heroic dice are stored on the heroic feat for future use.
        /// </summary>
        public int NumberOfStoredDice { get { return Storage.NumberOfDice; } }

        public virtual int MaximumNumberOfStoredDice { get { return 0; } }

        /// <summary>
        /// This is how many potion tokens are stored on the heroic feat.
        /// </summary>
        public int NumberOfStoredPotionTokens { get { return Storage.PotionTokens; } }


        public HeroicFeatController(GameController gameController, HeroicFeat feat) : base(gameController, feat)
        {
            // Storage wraps this feat's own model storage and is created once, so every stored
            // count reads through the same controller.
            this.Storage = new LocationController(this.GameController, this.HeroicFeat.Storage);
        }


        public override bool CanBeActivatedNow()
        {
            return IsCurrentState(StateType.UseHeroicFeat);
        }

        public string ToFriendlyString()
        {
            // The verbatim string matches a literal backslash-n pair, not a newline. For example,
            // "Roll\nGain {XP}" becomes "Roll Gain XP".
            return Body.Replace(@"\n", " ").Replace("{XP}", "XP");
        }

        public bool IsHeroicFeat(HeroicFeat feat)
        {
            return HeroicFeat == feat;
        }

        public void SpendTimeToRollDice(int timeToSpend, int numberOfDiceToRoll, DieType dieTypeToRoll, bool discardOneAfterwards = false, bool notifyEffects = true, Action afterDiscardResponse = null)
        {
            Action response = () =>
            {
                // Caps the roll at the matching dice left in the general supply. Asking for 3 with
                // 2 left rolls 2. With 0 left nothing is rolled and afterDiscardResponse is never
                // called.
                int count = Math.Min(numberOfDiceToRoll, GeneralSupply.FindDiceAtLocation(d => d.DieType == dieTypeToRoll).Count());
                if (count > 0)
                {
                    List<Die> heroic = FindDiceInGeneralSupply(d => d.DieType == dieTypeToRoll).Take(count).ToList(); ;
                    // Declared before the callback so the discard step can pass on the
                    // move-and-roll actions. The MoveAndRollDice call below assigns it.
                    IEnumerable<GameAction> allActions = null;
                    //all the actions you need to perform to get the dice, and potentially discard one.

                    Action responseAfterMoveDice = () =>
                    {
                        if (discardOneAfterwards)
                        {
                            //this is to discard one dice afterwards.
                            IEnumerable<Die> suggestedSelectedDice = heroic.OrderBy(d => d.CurrentValue.Value).Take(1);
                            SelectDieToDiscard(heroic, allActions, suggestedSelectedDice, afterDiscardResponse);
                        }
                    };
                    allActions = MoveAndRollDice(heroic, RollDiceReason.HeroicFeat, OwnerHeroCardController.DicePool, OwnerHeroCardController, notifyEffects, responseAfterMoveDice);
                }
            };

            // Dice are only taken and rolled as the response after the time is spent.
            SpendTime(timeToSpend, SpendTimeReason.Effect, response);
        }

        protected void SelectDieToDiscard(IEnumerable<Die> dice, IEnumerable<GameAction> previousActions, IEnumerable<Die> suggestedSelection, Action afterDiscardResponse = null)
        {
            SelectDiceActivation selectDieActivation;
            Quantity quantity;
            // Exactly one die must be chosen.
            quantity = new Model.Quantity(NumberType.Exactly, 1, 1);
            selectDieActivation = ActivateSelectDice(dice, quantity, a => DiscardAndNotifyEffectsResponse(a, previousActions, afterDiscardResponse),
            DecisionMakers, SelectDiceReason.DiscardDice, true, suggestedSelection);
        }

        private void DiscardAndNotifyEffectsResponse(SelectDiceActivation activation, IEnumerable<GameAction> actions, Action response)
        {
            // Copied into a new list so the discard actions can be appended without changing the
            // caller's sequence.
            List<GameAction> allActions = actions.ToList();
            DiscardDice(activation.SelectedDice).ForEach(a => allActions.Add(a));
            NotifyEffectsResponse(allActions, response);
        }

        /// <summary>
        /// This notifies all the effects and then calls the optional response for the heroic feat.
        /// </summary>
        /// <param name="allActions"></param>
        /// <param name="response"></param>
        protected void NotifyEffectsResponse(IEnumerable<GameAction> allActions, Action response)
        {
            //notify Effects should be true when we're discarding a die because we want that to count as the start and end of a turn.
            GameController.AfterActions(allActions, true);
            if (response != null)
            {
                response();
            }
        }
    }
}

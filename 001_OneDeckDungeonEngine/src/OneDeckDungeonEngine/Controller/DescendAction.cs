using System;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class DescendActivation : Activation
    {
        public DescendActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, Action<Activation> response, Boolean isOptional)
            : base(gameController, source, decisionMakers, response, false, isOptional)
        {
        }

        public override void DoActivation()
        {
            // Other activations are closed before descending.
            this.DeactivateAll();

            this.Descend();
        }

        public override String ToFriendlyString()
        {
            return "Descend to the next dungeon level...";
        }
    }

    public class DescendAction : GameAction
    {
        public DescendAction(GameController gameController, Model.Game game, BaseController source) : base(gameController, game, source)
        {
        }

        /// <summary>
        /// The stairs tokens are reset by subtracting the current count; 4 tokens means an
        /// adjustment of -4. Cards in the door area go to the discard before any reshuffle.
        /// </summary>
        public override void DoAction()
        {
            // Reset stairs token count back to 0.
            this.AdjustStairsTokens(-this.StairsCardController.NumberOfTokens);
            // Discard all door/encounter cards in the DoorArea.
            this.MoveCards(this.DoorArea.CardControllers, this.Discard);

            // Tested before the floor increases. Descending from floor 3 therefore leaves the
            // discard pile out of the deck.
            if (this.CurrentDungeonFloorNumber < 3)
            {
                // Shuffle the discard pile...
                this.ShuffleCards(this.Discard);
                // and put the discard pile back into the deck.
                this.MoveCards(this.Discard.CardControllers, this.Deck);
            }

            // Increase the dungeon level...
            this.IncreaseDungeonFloor();

            // Tested after the increase, so the boss is revealed once the new floor number exceeds
            // 3.
            if (this.CurrentDungeonFloorNumber > 3)
            {
                this.RevealDungeonBoss();
            }

            // StartOfBoss is requested only when the current challenge is a boss; otherwise the
            // state is None.
            StateType nextState = this.CurrentChallengeController != null && this.CurrentChallengeController.IsBoss
                                  ? StateType.StartOfBoss
                                  : StateType.None;
            // A null state after requesting StartOfBoss triggers the fallback to StartOfRound.
            Model.State state = this.SetNextState(nextState);
            //If the boss start state could not be set...
            if ((nextState == StateType.StartOfBoss) && (state == null))
            {
                //Skip the boss start phase, and jump to the first encounter phase!
                this.SetNextState(StateType.StartOfRound);
            }
        }

        public override String ToFriendlyString()
        {
            return "The party has descended.";
        }
    }
}

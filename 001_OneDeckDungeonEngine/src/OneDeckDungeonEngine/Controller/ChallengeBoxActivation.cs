/*
 * Lets the view stage one die to place into, or take back out of, a single challenge box, then
 * applies that staged move when the activation proceeds. PlaceDie and RemoveDie each check the
 * die, record it and clear the other pending choice, so the most recent valid call wins.
 * DoActivation then moves the die, with placement taking priority, and finally invokes the stored
 * Response with this activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ChallengeBoxActivation : Activation
    {
        public ChallengeBoxController ChallengeBoxController { get; private set; }
        public Action<ChallengeBoxActivation> Response { get; private set; }
        private Die DieToPlace { get; set; }
        private Die DieToRemove { get; set; }

        /// <summary>
        /// The base receives a null response, so Response is invoked from DoActivation rather than
        /// from the base response list; the activation is non-persistent and optional.
        /// </summary>
        public ChallengeBoxActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, ChallengeBoxController challengeBoxController, Action<ChallengeBoxActivation> response)
            : base(gameController, source, decisionMakers, null, false, true)
        {
            ChallengeBoxController = challengeBoxController;
            Response = response;
        }

        public bool IsValidDiePlacement(Die die)
        {
            if (die != null)
            {
                return CanDieBePlacedInChallengeBox(die, ChallengeBoxController);
            }
            Log.Error("ChallengeBoxActivation.IsValidDiePlacement() was called by the view with a null Die.");
            return false;
        }

        public void PlaceDie(Die die)
        {
            if (IsValidDiePlacement(die))
            {
                DieToRemove = null;
                DieToPlace = die;
            }
            else
            {
                Log.Error("View tried to place die (" + die.ToFriendlyString() + ") in challenge box (" + ChallengeBoxController.ToFriendlyString() + "), which is not a valid placement right now.");
            }
        }

        public bool IsValidDieRemoval(Die die)
        {
            if (die != null)
            {
                // A die can be removed only if it is currently in this box, is not locked in the
                // armor box, and is not locked by an effect.
                if (!ChallengeBoxController.Dice.Contains(die))
                {
                    return false;
                }
                if (IsDieLockedInArmorBox(die))
                {
                    return false;
                }
                if (die.IsLockedByEffect)
                {
                    return false;
                }

            }
            else
            {
                Log.Error("ChallengeBoxActivation.IsValidDieRemoval() was called by the view with a null Die.");
            }

            return true;
        }

        public void RemoveDie(Die die)
        {
            if (IsValidDieRemoval(die))
            {
                DieToPlace = null;
                DieToRemove = die;
            }
            else
            {
                Log.Error("View tried to remove die (" + die.ToFriendlyString() + ") from challenge box (" + ChallengeBoxController.ToFriendlyString() + "), which is not a valid removal right now.");
            }
        }

        public override void DoActivation()
        {
            // A staged placement moves into this box, and only the placement slot is cleared
            // afterwards.
            if (DieToPlace != null)
            {
                MoveDie(DieToPlace, ChallengeBoxController, MoveDieReason.PlacingDieInChallengeBox);
                DieToPlace = null;
            }
            else if (DieToRemove != null)
            {
                // A removed die returns to its owner's dice pool; if no hero controller is found
                // for that owner, the die stays where it is but Response still runs.
                HeroCardController hero = FindHeroCardController(DieToRemove.OwnerHeroCard);
                if (hero != null)
                {
                    MoveDie(DieToRemove, hero.DicePool, MoveDieReason.RemovingDieFromChallengeBox);
                }
            }

            if (Response != null)
            {
                Response(this);
            }
        }

        public override string ToFriendlyString()
        {
            string output = "Challenge Box: " + ChallengeBoxController.ToFriendlyString();

            // IsEnabled is recomputed by the base whenever disabling sources change, so this
            // suffix reflects the state at the moment the string is built.
            if (!IsEnabled)
            {
                output += " [Disabled]";
            }

            return output;
        }

        public override string ToString()
        {
            return string.Format("[ChallengeBoxActivation: ChallengeBoxController={0}]", ChallengeBoxController);
        }
    }
}

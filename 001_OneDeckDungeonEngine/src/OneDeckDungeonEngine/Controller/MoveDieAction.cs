using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Moves a die from its current location to the specified new location.
    /// </summary>
    public class MoveDieAction : GameAction
    {
        // The reason why the die was moved to the specified location.
        public MoveDieReason MoveDieReason { get; private set; }

        public bool IsGatheringDice
        {
            get
            {
                return MoveDieReason == Engine.MoveDieReason.GatheringDice;
            }
        }

        public bool IsPlacingDieInChallengeBox
        {
            get
            {
                return MoveDieReason == Engine.MoveDieReason.PlacingDieInChallengeBox;
            }
        }

        public bool IsRemovingDieFromChallengeBox
        {
            get
            {
                return MoveDieReason == Engine.MoveDieReason.RemovingDieFromChallengeBox;
            }
        }

        /// <summary>
        /// The die being moved.
        /// </summary>
        public Die DieBeingMoved { get; private set; }

        /// <summary>
        /// When we know the HERO should be the one affected by this move die action (e.g. Gather dice), 
        /// then we can provide that hero here. Otherwise, relying on the GameController to determine the owner hero
        /// can cause logic errors if we move die while another hero's turn is happening.
        /// </summary>
        private HeroCardController _intendedDieOwnerHeroCardController;

        /// <summary>
        /// The owner of the die before it was moved.
        /// </summary>
        public HeroCardController OriginalDieOwnerHeroCardController { get; private set; }

        /// <summary>
        /// The intended owner of the die after it is moved.
        /// </summary>
        public HeroCardController DieOwnerHeroCardController
        {
            get
            {
                // Read at query time, so after DoAction this gives the new owner.
                // OriginalDieOwnerHeroCardController keeps the old one.
                if (DieBeingMoved != null && DieBeingMoved.OwnerHeroCard != null)
                {
                    return this.FindHeroCardController(DieBeingMoved.OwnerHeroCard);
                }
                else
                {
                    return null;
                }
            }
        }

        public HeroCardController HeroMovingDie
        {
            get
            {
                var sourcesRecursive = GetSourcesRecursive();

                if (sourcesRecursive != null)
                {
                    // An EffectController source takes precedence over a GatherDiceAction. Only
                    // the first match of each kind is used, and null is returned if neither is
                    // found.
                    if (sourcesRecursive.Any(s => s is EffectController))
                    {
                        var source = sourcesRecursive.Where(s => s is EffectController).First();
                        return (source as EffectController).OwnerHeroCardController;
                    }
                    else if (sourcesRecursive.Any(s => s is GatherDiceAction))
                    {
                        var source = sourcesRecursive.Where(s => s is GatherDiceAction).First();
                        return (source as GatherDiceAction).HeroCardGatheringDice;
                    }
                    else
                    {
                        Log.Debug("MoveDieAction.HeroMovingDie couldn't determine the Hero responsible: this.SourcesRecursive: " + sourcesRecursive.ToCommaList());
                    }
                }

                return null;

            }
        }

        /// <summary>
        /// The original value of the die before the dice was moved.
        /// </summary>
        public int? OriginalCurrentValue { get; private set; }

        /// <summary>
        /// The destination location controller of the die.
        /// </summary>
        public LocationController ToLocationController { get; private set; }

        /// <summary>
        /// The original source location controller of the die.
        /// </summary>
        public LocationController FromLocationController { get; private set; }

        /// <summary>
        ///  Create a MoveDieAction.
        ///  If toLocation is the dice pool of a hero, do not specify an owner hero card. The game controller should do that.
        /// </summary>
        /// <param name="die">The die to move.</param>
        /// <param name="toLocationController">The destination location of the move. If supplied <param name="toLocationController" /> is null, then that means we simply want to move the die, but not say where it's going.</param>
        /// <param name="ownerHeroCard">If the destination location is the dice pool of a hero, do not specify an owner hero card. The game controller should do that.</param>
        public MoveDieAction(GameController gameController, Game game, BaseController source, Die die, LocationController toLocationController, MoveDieReason reason, HeroCardController ownerHeroCard)
            : base(gameController, game, source)
        {
            DieBeingMoved = die;
            ToLocationController = toLocationController;
            // Value, owner and source location are captured here, before DoAction changes them, so
            // later handlers can compare before and after.
            OriginalCurrentValue = die.CurrentValue;
            if (die.OwnerHeroCard != null)
            {
                OriginalDieOwnerHeroCardController = FindHeroCardController(die.OwnerHeroCard);
            }
            // A null owner leaves the intended owner unset, and DoAction then falls back to the
            // rules for the destination.
            if (ownerHeroCard != null)
            {
                _intendedDieOwnerHeroCardController = ownerHeroCard;
            }
            // The source is fixed at construction. DoAction removes the die from this captured
            // location even if the die has moved since.
            if (die.OwnerLocation != null)
            {
                FromLocationController = FindLocationController(die.OwnerLocation);
                if (FromLocationController == null)
                {
                    Log.Warning("MoveDieAction's constructor could not find LocationController for " + die.OwnerLocation.Title + ".");
                }
            }

            MoveDieReason = reason;
        }

        public override void DoAction()
        {
            if (DieBeingMoved != null)
            {
                Location foundFromLocation = null;
                Location foundToLocation = null;
                if (FromLocationController != null)
                {
                    // Only logs a warning. The die is still removed and then added back to the
                    // same location.
                    if (FromLocationController == ToLocationController)
                    {
                        Log.Warning("MoveDieAction.DoAction() called, but the FromLocationController and ToLocationController are the same: " + FromLocationController.Title);
                    }

                    // Get the location of this die from our LocationController.
                    foundFromLocation = FindLocation(FromLocationController);
                    // And, remove the Die from the Location object.
                    if (foundFromLocation != null)
                    {
                        foundFromLocation.RemoveDie(DieBeingMoved);
                    }
                    else
                    {
                        Log.Warning("Could not find Location for MoveDieAction.FromLocationController.");
                    }
                }
                // With no destination, the die is only removed from its source and ends up in no
                // location.
                if (ToLocationController != null)
                {
                    // Get the location of the ToLocationController.
                    foundToLocation = FindLocation(ToLocationController);
                    // And, add the Die.
                    if (foundToLocation != null)
                    {
                        foundToLocation.AddDie(DieBeingMoved);
                    }
                    else
                    {
                        Log.Warning("Could not find Location for MoveDieAction.ToLocationController.");
                    }
                    // If this is the general die supply, we need to reset it. This will verify that it's unlocked, its value is chosen randomly, and it has no owner hero card.
                    if (ToLocationController.IsGeneralSupply)
                    {
                        DieBeingMoved.Reset();
                        DieBeingMoved.SetOwnerHeroCard(null);
                        DieBeingMoved.SetDieLocked(false);
                        SetDieMustCoverArmorBox(DieBeingMoved, false);
                        SetDieMustSpendOnSkill(DieBeingMoved, false);
                    }
                    // If the ToLocationController is a dice pool, set the owner hero card.
                    else if (ToLocationController.IsDicePool)
                    {
                        var hero = foundToLocation.OwnerHeroCard;
                        DieBeingMoved.SetOwnerHeroCard(hero);
                    }
                    // If we told the MoveDieAction who should be the owner of this die, set it that way.
                    else if (_intendedDieOwnerHeroCardController != null)
                    {
                        var hero = FindHeroCard(_intendedDieOwnerHeroCardController);
                        if (hero != null)
                        {
                            DieBeingMoved.SetOwnerHeroCard(hero);
                        }
                    }
                }

                // Record journal entry
                Journal.RecordMoveDieEntry(Game, DieBeingMoved, foundFromLocation, foundToLocation);
            }
            else
            {
                Log.Error("Was not able to find Die object in model to move: " + DieBeingMoved.ToFriendlyString());
            }
        }

        public override string ToFriendlyString()
        {
            string fromString = (FromLocationController != null ? "from " + FromLocationController.Title + " " : "");
            return "Moved die (" + DieBeingMoved.ToFriendlyString() + ") " + fromString + (ToLocationController != null ? "to " + ToLocationController.Title : "") + ".";
        }


        public override bool ShouldSaveAfterAction()
        {
            // Saves only while placing dice during skill use, and only for moves into or out of a
            // challenge box.
            return IsCurrentState(StateType.UseSkillsPlaceDice)
                && (IsPlacingDieInChallengeBox || IsRemovingDieFromChallengeBox);
        }

        /// <summary>
        /// Redirects the move after construction. It must run before DoAction, and the owner rules
        /// then follow the new destination.
        /// </summary>
        public void SetToLocation(LocationController location)
        {
            ToLocationController = location;
        }

        public override string ToString()
        {
            return $"[MoveDieAction: {DieBeingMoved} from {FromLocationController?.LocationType} to {ToLocationController?.LocationType} for {MoveDieReason}]";
        }
    }
}

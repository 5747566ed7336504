/*
 * Presents a ChallengeBox model as a location that holds dice. It answers whether the placed dice
 * reach the box's required value and whether the box can take more. The box value and armor status
 * are resolved through GetChallengeBoxValue and IsChallengeBoxArmor rather than read directly from
 * the model. Dice capacity is asked of GameController.GetChallengeBoxDiceCapacity. The owning
 * challenge and card controllers are looked up again on each read rather than stored.
 */
using System;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller {
    public class ChallengeBoxController : LocationController {
        public int InstanceIdentifier {
            get {
                return ChallengeBox.InstanceIdentifier;
            }
        }

        private ChallengeBox ChallengeBox {
            get {
                // The constructor hands the base a ChallengeBox as the location, and this cast
                // relies on Location still returning it.
                return (ChallengeBox)Location;
            }
        }

        public override BaseModel BaseModel {
            get {
				return ChallengeBox;
			}
		}

        public int BoxIndex {
            get {
                return ChallengeBox.BoxIndex;
            }
        }

        public DieType? DieType {
            get {
                return ChallengeBox.DieType;
            }
        }

        public int? BoxValue {
            get {
                // Passes the model's stored value through GetChallengeBoxValue, so the result can
                // differ from ChallengeBox.BoxValue; null means no value could be determined.
                return GetChallengeBoxValue(this, ChallengeBox.BoxValue);
            }
        }

        public bool IsArmor {
            get {
                return IsChallengeBoxArmor(this);
            }
        }
            
        public bool IsMultiBox {
            get {
                return ChallengeBox.IsMultiBox;
            }
        }

        public int ConsequenceWounds {
            get {
                return ChallengeBox.ConsequenceWounds;
            }
        }

        public int ConsequenceTime {
            get {
                return ChallengeBox.ConsequenceTime;
            }
        }

        public int ConsequenceSkulls {
            get {
                return ChallengeBox.ConsequenceSkulls;
            }
        }

        public int ConsequencePoison {
            get {
                return ChallengeBox.ConsequencePoison;
            }
        }

        public ChallengeController OwnerChallengeController {
            get {
                return FindChallengeController(ChallengeBox.OwnerChallenge);
            }
        }

        public BossController OwnerBossController {
            get {
                if (OwnerChallengeController != null && OwnerChallengeController.IsBoss) {
                    return OwnerChallengeController.ToBoss();
                }
                return null;
            }
        }

        public CardController OwnerCardController {
            get {
                return FindCardController(ChallengeBox.OwnerCard);
            }
        }

        public bool IsCovered {
            get {
                return IsFullyCovered || IsPartiallyCovered;
            }
        }

        public bool IsPartiallyCovered {
            get {
                // True only when some dice are placed but their total falls short. With a null box
                // value, IsFullyCovered is false, so any placed die makes this true.
                if (!IsFullyCovered && NumberOfDice > 0) {
                    return true;
                }
                return false;
            }
        }

        public bool IsFullyCovered {
            get {
                // Example: a box value of 5 with dice showing 3 and 2 totals 5, so the box is
                // fully covered; a total of 4 would leave it partially covered.
                if (BoxValue.HasValue) {
                    return TotalDiceValue >= BoxValue.Value;
                }
                Log.Warning("Cannot determine if challenge box is covered because its box value is null.");
                return false;
            }
        }

        public int TotalDiceValue {
            get {
                // Dice with no current value add nothing, and an empty box sums to 0.
                return (from die in Dice where die.CurrentValue != null select die.CurrentValue.Value).Sum();
            }
        }

        public bool HasSkulls {
            get {
                return ConsequenceSkulls > 0;
            }
        }

        public bool HasDynamicBoxValue {
            get {
                return ChallengeBox.HasDynamicBoxValue;
            }
        }

        public int? DiceCapacity {
            get {
                // A single box holds one die; a multi-box has no limit here and reports null.
                if (!IsMultiBox) {
                    return 1;
                }
                return null;
            }
        }

		public ChallengeBoxController(GameController gameController, ChallengeBox challengeBox) : base(gameController, challengeBox) {
		}

        public override string ToFriendlyString() {
            string friendlyString = "";
            // When an owning challenge exists, its title replaces the card title rather than being
            // appended to it.
            if (OwnerCardController != null) {
                friendlyString = "[" + OwnerCardController.Title + "] ";
            }
            if (OwnerChallengeController != null) {
                friendlyString = "[" + OwnerChallengeController.Title + "] ";
            }
            if (DieType != null) {
                friendlyString += "" + DieType + " ";
            }
            if (BoxValue != null) {
                friendlyString += "" + BoxValue.Value + " ";
            }
            if (IsArmor) {
                friendlyString += "(Armor) ";
            }
            return friendlyString;
        }

        public string ToFriendlyString(bool includePlacedDice, bool includeBoxIndex) {
            string friendlyString = ToFriendlyString();
            if (includeBoxIndex) {
                friendlyString += "(Box Index: " + BoxIndex + ") ";
            }

            if (includePlacedDice) {
                // Each placed die is listed by its own friendly string.
                friendlyString += "with dice: [" + Dice.ToCommaList(false, false, null, d => d.ToFriendlyString()) + "]";
            }
            return friendlyString;
        }

        public override string ToString() {
            // Falls back to an empty owner when the box belongs to no card.
            string ownerIdentifier = OwnerCardController != null ? OwnerCardController.Identifier : "";
			return string.Format("[ChallengeBoxController: Owner={0} BoxIndex={1}, DieType={2}, BoxValue={3}, IsArmor={4}, ConsequenceWounds={5}, ConsequenceTime={6}, ConsequenceSkulls={7}, IsMultiBox={8}]", 
                ownerIdentifier, BoxIndex, DieType, BoxValue, IsArmor, ConsequenceWounds, ConsequenceTime, ConsequenceSkulls, IsMultiBox);
		}

        public bool CanAcceptMoreDice() {
            // Capacity comes from the game controller rather than from DiceCapacity, and null
            // means unlimited. Example: with capacity 1 and one die placed, 1 < 1 is false, so the
            // box is full.
            int? capacity = GameController.GetChallengeBoxDiceCapacity(this);
            if (capacity == null) {
                return true;
            }
            if (NumberOfDice < capacity.Value) {
                return true;
            }
            return false;
        }

        public bool IsChallengeBox(ChallengeBox box) {
            // Compares by reference against the wrapped model.
            return ChallengeBox == box;
        }

        public bool IsStrength(int? boxValue = null) {
            return ChallengeBox.IsStrength(boxValue);
        }

        public bool HasContents(BoxContent content) {
            // Any content kind not listed here reports false.
            switch (content) {
                case BoxContent.Skulls:
                    return HasSkulls;
                case BoxContent.Armor:
                    return IsArmor;
                case BoxContent.Dungeon:
                    return OwnerCardController != null && OwnerCardController.IsDungeon;
            }
            return false;
        }
    }
}

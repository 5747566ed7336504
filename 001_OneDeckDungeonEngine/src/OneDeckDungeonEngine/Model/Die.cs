/*
 * Models one six-sided die whose value is never random here: the caller stores a result with
 * FixNextRollResult, and RollDie then applies and clears it. Every stored value is clamped to 1–6,
 * and a null CurrentValue means the die has not been rolled. Each die also records its owning
 * location and hero card, plus flags that can lock it or force how it must be spent. If RollDie is
 * called without a fixed result, it logs an error and leaves the value unchanged, but still counts
 * the roll.
 */
using System;
using System.Linq;
using Handelabra;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class Die : BaseModel
    {
		/// <summary>
		/// Shared by every Die in the process. Each constructor takes the next number, so indices
		/// stay unique across games rather than restarting per game.
		/// </summary>
		static int OngoingIndex = 0;
		/// <summary>
		/// When true, ToFriendlyString appends the die's Index in parentheses.
		/// </summary>
		public static bool DebugShowDieIndex = true;
        public DieType DieType { get; private set; }

        public int? CurrentValue { get; private set; }

        public int RollCount { get; private set; }

        /// <summary>
        /// One-shot result waiting for the next RollDie; null means none has been set.
        /// </summary>
        public int? FixedNextRollResult { get; private set; }

		public Location OwnerLocation { get; private set; }

		public HeroCard OwnerHeroCard { get; private set; }

		public int Index { get; private set; }

        public bool IsLockedByEffect { get; private set; }

        public int NumberOfSides
        {
			get
			{
                return 6;
			}
        }

        public bool HasCurrentValue
        {
			get
			{
				return CurrentValue.HasValue;
			}
        }

		public bool MustCoverArmorBox { get; private set; }
		public bool MustSpendOnSkill { get; private set; }

		public bool IsInGame
		{
			get
			{
                // Requires SetLocation to have been called first, because OwnerLocation starts
                // null and is dereferenced here.
                return !OwnerLocation.IsOutOfGame;
			}
		}

        public Die(DieType dieType)
        {
            this.DieType = dieType;
            this.CurrentValue = null;
            this.RollCount = 0;
			this.Index = OngoingIndex++;
            IsLockedByEffect = false;
		}

		public void RollDie()
        {
            // The count rises even when no fixed result exists and the value stays as it was.
            this.RollCount += 1;

            if ( this.FixedNextRollResult != null )
            {
                this.SetValue(this.FixedNextRollResult.Value);
				this.FixedNextRollResult = null; // Need to clear this or it will stay set!
            }
			else
			{
				Log.Error("Die.RollDie: The view should have set the FixedDieResult before calling RollDie(): " + this.ToFriendlyString());
			}
        }

		public void SetValue(int? newValue)
		{
		    if ( newValue != null )
			{
				// Clamps into 1..NumberOfSides: 9 becomes 6 and 0 becomes 1. Null passes through
				// unchanged and marks the die as unrolled.
				newValue = Math.Max(1, newValue.Value);
                newValue = Math.Min(newValue.Value, NumberOfSides);
			}

			CurrentValue = newValue;
		}

        public void Reset()
        {
			this.CurrentValue = null;
        }

		public void FixNextRollResult(int result)
		{
			this.FixedNextRollResult = new int?( result );
		}

        public string ToFriendlyString()
        {
			string debugIndex = DebugShowDieIndex ?  " (" + this.Index + ")" : "";
			// With debug on, index 3 and value 4, this yields "Strength 4 (3)"; an unrolled die
			// yields "Strength (3)".
			var valuePart = this.CurrentValue != null ? (" " + this.CurrentValue + debugIndex) : debugIndex;
			return this.DieType + valuePart;
		}

        public void SetLocation(Location location)
        {
            this.OwnerLocation = location;
        }

		public void SetOwnerHeroCard(HeroCard hero)
		{
			this.OwnerHeroCard = hero;
		}

		public override string ToString()
		{
            var locationStr = this.OwnerLocation == null ? "nowhere" : this.OwnerLocation.LocationType.ToString();
            var ownerStr = this.OwnerHeroCard == null ? "nobody" : this.OwnerHeroCard.Identifier;
            var currStr = this.CurrentValue != null ? this.CurrentValue.ToString() : "X";
			// An unplaced, unowned, unrolled die prints as "Magic/X/nobody/nowhere".
			return $"{DieType}/{currStr}/{ownerStr}/{locationStr}";
		}

        public bool IsDieType(DieType dieType)
        {
            return this.DieType == dieType;
        }

        public bool IsDieTypeAndValue(DieType dieType, int? value)
        {
            return IsDieType(dieType) && IsCurrentValue(value);
        }

        public bool IsCurrentValue(int? value)
        {
            // A null argument matches only an unrolled die, and a non-null argument never matches
            // one.
            if ( value == null )
            {
                return !this.HasCurrentValue;
            }
            else
            {
                if ( this.HasCurrentValue )
                {
                    return this.CurrentValue.Value == value.Value;
                }
                return false;
            }
        }

        public bool IsStrength(int? value = null)
        {
            return this.DieType == DieType.Strength && value.IsNullOr(i => CurrentValue.IsNotNullAnd(v => i == v));
        }

        public bool IsAgility(int? value = null)
        {
            return this.DieType == DieType.Agility && value.IsNullOr(i => CurrentValue.IsNotNullAnd(v => i == v));
        }

        public bool IsMagic(int? value = null)
        {
            return this.DieType == DieType.Magic && value.IsNullOr(i => CurrentValue.IsNotNullAnd(v => i == v));
        }

        public bool IsHeroic(int? value = null)
        {
            return this.DieType == DieType.Heroic && value.IsNullOr(i => CurrentValue.IsNotNullAnd(v => i == v));
        }

        public bool IsPoison(int? value = null)
        {
            return this.DieType == DieType.Poison && value.IsNullOr(i => CurrentValue.IsNotNullAnd(v => i == v));
        }

        public void AdjustValue(int adjustment)
        {
            if (HasCurrentValue)
            {
                // KeepWithinAdjustmentRange receives the current value and the bounds 1 and 6
                // before the sum is taken. SetValue then clamps the result to 1..NumberOfSides
                // again.
                adjustment = adjustment.KeepWithinAdjustmentRange(CurrentValue.Value, 1, 6);
                SetValue(CurrentValue.Value + adjustment);
            }
            else
            {
				// An unrolled die is left unrolled; the adjustment is dropped.
				Log.Warning("Die.AdjustValue() was called while the CurrentValue was null.");
			}
		}

		public void SetDieLocked(bool locked)
        {
            IsLockedByEffect = locked;
        }

		public void SetMustCoverArmorBox(bool must)
        {
            MustCoverArmorBox = must;
        }

        public void SetMustSpendOnSkill(bool must)
        {
            MustSpendOnSkill = must;
        }
    }
}

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using System;

    /// <summary>
    /// Provides information about quantities, for example a maximum number of cards, or exactly one. Also supports certain dynamic types, for example 'all heroes'.
    /// </summary>
    public class Quantity
    {
        #region Properties

        /// <summary>
        /// Gets the type of number.
        /// </summary>
        /// <value>The type of number.</value>
        public NumberType NumberType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Quantity"/> represents an exact number.
        /// </summary>
        /// <value><c>true</c> if this <see cref="Quantity"/> represents an exact number; otherwise, <c>false</c>.</value>
        public bool IsExactly
        {
            get
            {
                return this.NumberType == NumberType.Exactly;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Quantity"/> has an upper bound.
        /// </summary>
        /// <value><c>true</c> if this <see cref="Quantity"/> has an upper bound; otherwise, <c>false</c>.</value>
        public bool IsUpTo
        {
            get
            {
                return this.NumberType == NumberType.UpTo;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Quantity"/> something to select up to but not less than <see cref="MaximumNumber"/>.
        /// </summary>
        public bool IsAny
        {
            get
            {
                return this.NumberType == NumberType.Any;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Quantity"/> represents an inclusive "all".
        /// </summary>
        /// <value><c>true</c> if this <see cref="Quantity"/> represents an inclusive "all"; otherwise, <c>false</c>.</value>
        public bool IsAll
        {
            get
            {
                return this.NumberType == NumberType.All;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Quantity"/> is determined by <see cref="MinimumNumber"/> and <see cref="MaximumNumber"/>.
        /// </summary>
        /// <value><c>true</c> if this <see cref="Quantity"/> is determined by the two properties; otherwise, <c>false</c>.</value>
        public bool IsBetween
        {
            get
            {
                return this.NumberType == NumberType.Between;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Quantity"/> has a dynamic value like Life.
        /// </summary>
        /// <value><c>true</c> if this <see cref="Quantity" /> has a dynamic value like Life; otherwise, <c>false</c>.</value>
        public bool IsDynamic
        {
            get
            {
                return this.NumberType == NumberType.Dynamic;
            }
        }

        /// <summary>
        /// Gets the maximum number. The interpretation of this value depends on the <see cref="NumberType"/>.
        /// </summary>
        /// <value>The maximum number.</value>
        public int ? MaximumNumber { get; private set; }

        /// <summary>
        /// Gets the minimum number. The interpretation of this value depends on the <see cref="NumberType"/>.
        /// </summary>
        /// <value>The minimum number.</value>
        public int ? MinimumNumber { get; private set; }

        /// <summary>
        /// Gets the divisor for dynamic values that need to be modified to match the game's stupid game modifiers.
        /// </summary>
        /// <value>The number to divide the dynamic value by.</value>
        private int? DivideDynamicValue { get; set; }

        /// <summary>
        /// Gets the hard maximum number, defined by this.IsBetween; and number types other than All and Dynamic.
        /// </summary>
        /// <value>The upper limit of values to which this quantity may refer at runtime.</value>
        private int? HardMaximumNumber { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Quantity"/> class.
        /// </summary>
        /// <param name="numberType">The type of number.</param>
        /// <param name="minValue">A value indicating the minimum number for the <see cref="Quantity"/> to resolve to (see <paramref name="numberType"/>).</param>
        /// <param name="maxValue">A value indicating the maximum number for the <see cref="Quantity"/> to resolve to (see <paramref name="numberType"/>).</param>
        /// <param name="divideDynamicValue">A value indicating a value with which to divide dynamic <see cref="Quantity"/>s (like 2x4payment).</param>
        public Quantity(NumberType numberType, int? minValue = null, int? maxValue = null, int? divideDynamicValue = null)
        {
            this.NumberType = numberType;
            this.MinimumNumber = minValue;
            this.MaximumNumber = maxValue;
            this.DivideDynamicValue = divideDynamicValue;

            // For Exactly, the minimum wins when both are given, so Quantity(Exactly, 2, 5) ends
            // with both at 2. A lone maximum is copied down to the minimum.
            if (numberType == NumberType.Exactly)
            {
                // Make sure we have the same value for min and max
                if (this.MinimumNumber != null)
                {
                    this.MaximumNumber = this.MinimumNumber.Value;
                }
                else if (this.MaximumNumber != null)
                {
                    this.MinimumNumber = this.MaximumNumber.Value;
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The GM may call this method after determining the dynamic value of the Quantity's minimum and maximum properties.
        /// <param name="dynamicValue">A value the GM has determined for a dynamic quantity like "free payment in heroic dice".</param>
        /// </summary>
        public void GiveDynamicValue(int dynamicValue)
        {
            // A missing divisor counts as 1. Integer division truncates toward zero, so a dynamic
            // value of 7 with divisor 2 gives 3.
            int divisor = this.DivideDynamicValue ?? 1;
            // A zero divisor leaves minimum and maximum as they were rather than throwing.
            if (divisor != 0)
            {
                int divisionResult = dynamicValue / divisor;
                this.MinimumNumber = divisionResult;
                this.MaximumNumber = divisionResult;

                // Only the maximum is clamped and the minimum keeps the divided value. With a
                // result of 3 and a hard maximum of 2, the maximum becomes 2 and the minimum stays
                // 3.
                if (this.HardMaximumNumber != null)
                {
                    this.MaximumNumber = Math.Min(this.MaximumNumber.Value, this.HardMaximumNumber.Value);
                }
            }
        }

        /// <summary>
        /// Called when the quantity is set.
        /// </summary>
        /// <param name="hardMaximum">The upper limit of possible values this Quantity may have at runtime.</param>
        public void SetHardMaximum(int hardMaximum)
        {
            // This takes effect on the next GiveDynamicValue call. Values already set are not
            // clamped here.
            this.HardMaximumNumber = hardMaximum;
        }
        #endregion

        #region ToString
        /// <inheritdoc/>
        public override string ToString()
        {
            // The maximum is printed before the minimum, and a null value prints as empty text.
            return string.Format("[Quantity: NumberType={0}, MaximumNumber={1}, MinimumNumber={2}]", this.NumberType, this.MaximumNumber, this.MinimumNumber);
        }
        #endregion
    }
}

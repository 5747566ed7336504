namespace Handelabra.OneDeckDungeon.Engine.Model
{
    /// <summary>
    /// Defines a specific combination of <see cref="DieType"/> and <see cref="DieValue"/> for comparison, especially in <see cref="DieQuery"/>.
    /// There are no setters because this class is not mutable once created.
    /// </summary>
    public class DieCombo
    {
        #region Properties

        /// <summary>
        /// Gets the type of die to which this combo refers.
        /// </summary>
        /// <value>The type of die to which this combo refers.</value>
        public DieType? DieType { get; private set; }

        /// <summary>
        /// Gets the value of the die to which this combo refers.
        /// </summary>
        /// <value>The value of the die to which this combo refers.</value>
        public int? DieValue { get; private set; }

        /// <summary>
        /// Gets the value indicating whether this refers to the payment value of a die.
        /// </summary>
        /// <value>Value indicating whether this combo refers to the payment value of a die.</value>
        public bool PaymentValue { get; private set; }

        /// <summary>
        /// Gets the value indicating whether this refers to the ouch (wound) value of a die.
        /// </summary>
        /// <value>Value indicating whether this combo refers to the ouch value of a die.</value>
        public bool WoundsValue { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DieCombo"/> class.
        /// </summary>
        /// <param name="dieComboString">A string representation of a <see cref="DieCombo"/>.</param>
        public DieCombo(string dieComboString)
        {
            // Lowercased so the prefix and suffix checks ignore case. A null string throws
            // NullReferenceException here.
            dieComboString = dieComboString.ToLower();

            // Deal with DieType
            if (dieComboString.StartsWith("strength"))
            {
                // Only the start of the string is checked. An unrecognised prefix leaves DieType
                // null, which DoesMatchCombo treats as matching any type.
                this.DieType = Engine.DieType.Strength;
            }
            else if (dieComboString.StartsWith("agility"))
            {
                this.DieType = Engine.DieType.Agility;
            }
            else if (dieComboString.StartsWith("magic"))
            {
                this.DieType = Engine.DieType.Magic;
            }
            else if (dieComboString.StartsWith("heroic"))
            {
                this.DieType = Engine.DieType.Heroic;
            }
            else if (dieComboString.StartsWith("poison"))
            {
                this.DieType = Engine.DieType.Poison;
            }

            // Deal with DieValue
            if (dieComboString.EndsWith("1"))
            {
                // Only the end of the string is checked. For example, "Magic3" gives Magic and 3,
                // while "magic7" gives Magic with no value, which matches any value.
                this.DieValue = 1;
            }
            else if (dieComboString.EndsWith("2"))
            {
                this.DieValue = 2;
            }
            else if (dieComboString.EndsWith("3"))
            {
                this.DieValue = 3;
            }
            else if (dieComboString.EndsWith("4"))
            {
                this.DieValue = 4;
            }
            else if (dieComboString.EndsWith("5"))
            {
                this.DieValue = 5;
            }
            else if (dieComboString.EndsWith("6"))
            {
                this.DieValue = 6;
            }
            else if (dieComboString.EndsWith("payment"))
            {
                // Payment and wounds combos carry no face value, so DoesMatchCombo skips the value
                // comparison for them.
                this.DieValue = null;
                this.PaymentValue = true;
            }
            else if (dieComboString.EndsWith("wounds"))
            {
                this.DieValue = null;
                this.WoundsValue = true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DieCombo"/> class.
        /// </summary>
        /// <param name="dieType">The <see cref="DieType"/> of the <see cref="DieCombo"/>, or null.</param>
        /// <param name="dieValue">The <see cref="DieValue"/> of the <see cref="DieCombo"/>, or null.</param>
        public DieCombo(DieType? dieType, int? dieValue)
        {
            // This constructor leaves PaymentValue and WoundsValue false.
            this.DieType = dieType;
            this.DieValue = dieValue;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the specified <see cref="DieType"/> and <see cref="DieValue"/> matches this <see cref="DieCombo"/>. Null values are not considered.
        /// </summary>
        /// <param name="dieType">The die type of the die we should check against this <see cref="DieCombo"/>, or null.</param>
        /// <param name="dieValue">The die value of the die we should check against this <see cref="DieCombo"/>, or null.</param>
        /// <returns>True if the specified <see cref="DieType"/> and <see cref="DieValue"/> matches this <see cref="DieCombo"/>, false otherwise.</returns>
        public bool DoesMatchCombo(DieType? dieType, int? dieValue)
        {
            // Both results start true, so a null on either side skips that comparison. For
            // example, combo (Strength, null) matches (Strength, 4), and combo (null, 4) matches a
            // die of any type showing 4.
            bool dieTypeResult = true;
            bool dieValueResult = true;

            if (dieType == null && dieValue == null)
            {
                // Only a warning is logged; the call still returns true.
                Log.Warning("DieCombo.DoesMatchCombo() was called with both a null DieType and null DieValue.");
            }

            if (this.DieType != null && dieType != null)
            {
                dieTypeResult = this.DieType.Value == dieType.Value;
            }

            if (this.DieValue != null && dieValue != null)
            {
                dieValueResult = this.DieValue.Value == dieValue.Value;
            }

            return dieTypeResult && dieValueResult;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Die"/> matches this <see cref="DieCombo"/>.
        /// </summary>
        /// <param name="die">The <see cref="Die"/> to evaluate.</param>
        /// <returns>True if the specified <see cref="Die"/> matches this <see cref="DieCombo"/>, false otherwise.</returns>
        public bool DoesMatchDie(Die die)
        {
            // A die whose CurrentValue is null is compared by type only.
            return this.DoesMatchCombo(die.DieType, die.CurrentValue);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Die"/> matches this <see cref="DieCombo"/> by <see cref="DieType"/>.
        /// </summary>
        /// <param name="die">The <see cref="Die"/> to evaluate.</param>
        /// <returns>True if the specified <see cref="Die"/> matches this <see cref="DieCombo"/>'s <see cref="DieType"/>, false otherwise.</returns>
        public bool DoesMatchDieType(Die die)
        {
            // A null value limits the check to type, so a combo without a DieType matches every
            // die.
            return this.DoesMatchCombo(die.DieType, null);
        }
        #endregion

        #region ToString

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format("[DieCombo: DieType={0}, DieValue={1}, PaymentValue={2}, WoundsValue={3}]", DieType, DieValue, this.PaymentValue, this.WoundsValue);
        }
        #endregion

        /// <summary>
        /// Replaces only DieValue. PaymentValue and WoundsValue are left as they were.
        /// </summary>
        public void SetDieValue(int? dieValue)
        {
            this.DieValue = dieValue;
        }

        /// <summary>
        /// Gives the type in braces followed by the value in [b] tags, e.g. Strength and 4 give
        /// "{Strength}[b]4[/b]". The result is an empty string when both are null.
        /// </summary>
        public string ToOutputString()
        {
            string output = "";
            string value = "";

            if (this.DieType != null)
            {
                output = "{" + this.DieType.Value + "}";
            }

            if (this.DieValue != null)
            {
                value = "[b]" + DieValue + "[/b]";
            }

            return output + value;
        }
    }
}

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    using System;

    /// <summary>
    /// A dynamic model property that can be set and monitored for changes.
    /// </summary>
    [Serializable]
    public class ModelProperty
    {
        #region Fields

        /// <summary>
        /// The key
        /// </summary>
        public string Key;

        /// <summary>
        /// The integer value
        /// </summary>
        public int? IntValue;

        /// <summary>
        /// The state type value
        /// </summary>
        public StateType? StateTypeValue;

        /// <summary>
        /// The bool value
        /// </summary>
        public bool? BoolValue;

        /// <summary>
        /// The string value
        /// </summary>
        public string StringValue;

        /// <summary>
        /// The die type value
        /// </summary>
        public DieType? DieTypeValue;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="intValue">The integer value.</param>
        /// <param name="stateTypeValue">The state type value.</param>
        /// <param name="boolValue">The bool value.</param>
        /// <param name="stringValue">The string value.</param>
        /// <param name="dieTypeValue">The die type value.</param>
        public ModelProperty(string key, int? intValue = null, StateType? stateTypeValue = null, bool? boolValue = null, string stringValue = null, DieType? dieTypeValue = null)
        {
            // Any combination of values may be set; nothing here limits it to one.
            this.Key = key;
            this.IntValue = intValue;
            this.StateTypeValue = stateTypeValue;
            this.BoolValue = boolValue;
            this.StringValue = stringValue;
            this.DieTypeValue = dieTypeValue;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns a formatted <see cref="ModelProperty"/> value for the Arthas bug report tool.
        /// </summary>
        public string ToFriendlyString()
        {
            // Values are checked in the order int, state type, bool, string, and only the first
            // non-null one is shown. For example, key "hp" with IntValue 3 and StringValue "x"
            // gives "hp: 3". DieTypeValue is not checked, so a property holding only a die type
            // prints "No Value".
            if (this.IntValue != null)
            {
                return this.Key + ": " + this.IntValue.Value;
            }
            else if (this.StateTypeValue != null)
            {
                return this.Key + ": " + this.StateTypeValue.Value;
            }
            else if (this.BoolValue != null)
            {
                return this.Key + ": " + this.BoolValue.Value;
            }
            else if (this.StringValue != null)
            {
                return this.Key + ": " + this.StringValue;
            }
            else
            {
                // Reached when none of the four checked values is set.
                return this.Key + ": No Value";
            }
        }
        #endregion
    }
}

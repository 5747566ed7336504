/*
 * Models a peril challenge that offers two options built from a PerilDefinition; SetPerilOption
 * chooses which one applies later. Until a choice is made the peril exposes no challenge boxes,
 * and afterwards it exposes only the chosen option's box.
 */
using System;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[System.Serializable]
	public class Peril : Challenge
    {
		public PerilOption PerilOptionOne { get; private set; }
		public PerilOption PerilOptionTwo { get; private set; }

		public override IEnumerable<ChallengeBox> ChallengeBoxes
		{
			get
			{
				if (this.ChosenPerilOption != null)
				{
					return new[] { this.ChosenPerilOption.ChallengeBox };
				}
				else
				{
					return new ChallengeBox[] { };
				}
			}
		}

		public int? CurrentPerilOptionIndex { get; private set; }
		private PerilDefinition PerilDefinition
        {
			get { return (PerilDefinition)this.ChallengeDefinition; }
		}

		/// <summary>
		/// Index 0 gives the first option and 1 the second; no index, or any other value such as 2,
		/// yields null and so an empty ChallengeBoxes.
		/// </summary>
		public PerilOption ChosenPerilOption
		{
			get
			{
				if (CurrentPerilOptionIndex != null)
				{
					switch (CurrentPerilOptionIndex.Value)
					{
						case 0:
							return this.PerilOptionOne;
						case 1:
							return this.PerilOptionTwo;
					}
				}
				return null;
			}
		}

		public Peril(EncounterCard card, PerilDefinition definition)
			: base(card, definition)
        {
			this.PerilOptionOne = new PerilOption(this.PerilDefinition.PerilOptionOneDefinition, this);
			this.PerilOptionTwo = new PerilOption(this.PerilDefinition.PerilOptionTwoDefinition, this);
		}

		/// <summary>
		/// Anything other than a PerilDefinition is logged and ignored, leaving the current
		/// definition and options unchanged; the null checks skip the options when they have not
		/// been built yet.
		/// </summary>
		public override void SetDefinition(ChallengeDefinition challengeDefinition)
		{
			if (challengeDefinition is PerilDefinition) {
				var definition = (PerilDefinition)challengeDefinition;
				base.SetDefinition(definition);
				if (this.PerilOptionOne != null)
				{
					this.PerilOptionOne.SetDefinition(definition.PerilOptionOneDefinition);
				}
				if (this.PerilOptionTwo != null)
				{
					this.PerilOptionTwo.SetDefinition(definition.PerilOptionTwoDefinition);
				}
			} else {
				Log.Error ("Peril.SetDefinition() could not load the definition because it was not a PerilDefinition.");
			}
		}

		/// <summary>
		/// The index is stored as given, without a range check, and ChosenPerilOption interprets
		/// it.
		/// </summary>
		public void SetPerilOption (int index)
		{
			CurrentPerilOptionIndex = index;
		}

		public override string ToString ()
		{
			return string.Format ("[Peril: PerilOptionOne={0}, PerilOptionTwo={1}]", this.PerilOptionOne, this.PerilOptionTwo);
		}
	}
}

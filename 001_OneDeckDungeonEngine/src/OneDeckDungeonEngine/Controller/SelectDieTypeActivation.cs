using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	/// <summary>
	/// An activation where the player selects a die type from a list of DieTypes.  The choice is based on the reason that is passed into the constructor.  For example, there may be an effect that says "The hero dealt the most damage rolls all <allyType> die and can choose for their wounds consequence to be wells."
	/// </summary>
	public class SelectDieTypeActivation : Activation
    {

		/// <summary>
		/// The die type choices available to the selecting player in this activation.
		/// </summary>
		public IEnumerable<DieType> DieTypeChoices { get; private set; }

		/// <summary>
		/// The reason that the player is being asked to select a die type.  Typically the reason refers to an encounter card that is referenced in the SelectDieTypeActivation.ToFriendlyString() override.
		/// </summary>
		public SelectDieTypeReason SelectDieTypeReason { get; private set; }

		/// <summary>
		/// The player selected one of the die type options, or no value if not selected yet.
		/// </summary>
		public DieType? SelectedDieType { get; private set; }

        /// <summary>
        /// Returns false if the BeneficiaryHeroCardController was provided.  Returns true if the view needs to inform the BeneficiaryHeroCard of the selected DieType.
        /// </summary>
        public bool DoesRequireViewToProvideBeneficiaryHero
        {
            get
            {
                // Evaluated on every read. Once GiveInfo stores a beneficiary this turns false, so
                // a later GiveInfo that passes a hero goes through the "does not require" branch.
                return BeneficiaryHeroCardController == null;
            }
        }

        /// <summary>
        /// Just for informational purposes, the HeroCardController of the hero who will benefit from the choice of DieType.  For example if the effect is "(beneficiary hero) rolls all <allyType> die and can choose for their wounds consequence to be wells", then the beneficiary would be provided
        /// </summary>
        public HeroCardController BeneficiaryHeroCardController { get; private set; }

		public SelectDieTypeActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, IEnumerable<DieType> dieTypeChoices, SelectDieTypeReason reason, Action<Activation> response, HeroCardController beneficiaryHeroCardController)
			: base(gameController, source, decisionMakers, response, false, true, null)
		{
			this.DieTypeChoices = dieTypeChoices;
			this.SelectDieTypeReason = reason;
            this.BeneficiaryHeroCardController = beneficiaryHeroCardController;
		}

        /// <summary>
        /// References the DieType that the player selected.  Call this after the player has made a choice in order to further resolve the activation (for example, if the selection is used to roll dice, then call RollDiceOfType with the DieType selected by the player).
        /// </summary>
        /// <param name="beneficiaryHeroCardController">If DoesRequireViewToProvideBeneficaryHero returns true, this method must be called and a non-null HeroCardController for the beneficiary hero must be provided at this parameter.  Otherwise, this parameter may be left null or null may be passed.</param>
		public void GiveInfo(DieType dieType, HeroCardController beneficiaryHeroCardController = null)
		{
            // The beneficiary is handled before the die type is checked. A rejected die type still
            // leaves any hero passed here stored as the beneficiary.
            if(DoesRequireViewToProvideBeneficiaryHero)
            {
                if(beneficiaryHeroCardController != null)
                {
                    this.BeneficiaryHeroCardController = beneficiaryHeroCardController;
                }
                else
                {
                    Log.Warning("SelectDieTypeActivation.GiveInfo() requires a beneficiary HeroCardController, but none was provided!");
                }
            }
            else if(beneficiaryHeroCardController != null)
            {
                Log.Warning("SelectDieTypeActivation.GiveInfo() does not require a beneficiary HeroCardController, but the view provided one. It will be ignored.");
                this.BeneficiaryHeroCardController = beneficiaryHeroCardController;
            }

			// An unlisted die type is only logged. SelectedDieType keeps its previous value, which
			// is null if nothing valid has been given yet.
			if(!this.DieTypeChoices.Contains(dieType))
			{
				Log.Warning("View called SelectDieTypeActivation.GiveInfo(" + dieType + "), however that is not among the DieTypeChoices: " + DieTypeChoices.ToCommaList());
				return;
			}
			// Repeated valid calls overwrite the earlier choice; the last one wins.
			this.SelectedDieType = dieType;
		}

		public override void DoActivation()
		{
			// No work happens here. The choice has to be in SelectedDieType before the activation
			// proceeds.
			DeactivateSelf();
		}

		public override string ToFriendlyString()
		{
			switch(this.SelectDieTypeReason)
			{
				case SelectDieTypeReason.RerollDice:
					return "Select die type to reroll: " + DieTypeChoices.ToCommaList();
				case SelectDieTypeReason.RollDice:
					return "Select die type to roll: " + DieTypeChoices.ToCommaList();
				case SelectDieTypeReason.ChangeBoxColor:
					return "Select new color for challenge box: " + DieTypeChoices.ToCommaList();
				// An unhandled reason produces warning text instead of throwing, so add a case
				// here whenever SelectDieTypeReason gains a member.
				default:
					return "WARNING: Unknown SelectDieTypeActivation.SelectDieTypeReason.";
			}
		}
		//end class
	}
	//end namespace
}

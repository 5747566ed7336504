using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Gain the specified DieCombos. 
    /// 
    /// If a DieCombo takes its value from payment dice, the summed payment value is set as its DieValue.
    /// If a DieCombo takes its value from Wounds, the beneficiary hero's Wounds are set as its DieValue.
    /// </summary>
    public class GainDiceEffectController : EffectController
    {
        /// <summary>
        /// The DieCombos to gain.
        /// </summary>
        protected IEnumerable<DieCombo> _dieCombosToGain;

        /// <summary>
        /// A list of DieCombos that can be gained. Populated by DoEffect.
        /// </summary>
        List<DieCombo> _gainableDieCombos;

        /// <summary>
        /// The actual DieCombos to gain. If any of the DieCombos are Perilous options, and there is
        /// a Perilous Challenge, the correct DieType will be returned.
        /// </summary>
        public IEnumerable<DieCombo> DieCombosToGain
        {
            get
            {
                var dcs = _dieCombosToGain;
                if (IsCurrentChallengePeril())
                {
                    if (CurrentPerilOptionDieType.HasValue)
                    {
                        dcs = dcs.Where(dc => (!dc.DieType.HasValue || dc.DieType.Value == CurrentPerilOptionDieType.Value || dc.DieType.Value == DieType.Heroic));
                    }
                }
                return dcs;
            }
        }

        /// <summary>
        /// Must the Die cover an armor box?
        /// </summary>
        public bool MustCoverArmorBox { get; private set; }
        /// <summary>
        /// Get the Quantity to determine how many DieCombo effects can be done if multiple valid choices.
        /// </summary>
        public Quantity Quantity { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GainDiceEffectController"/> class.
        /// </summary>
        /// <param name="gameController">Game controller.</param>
        /// <param name="effect">The Effect whose effect method is being described.</param>
        /// <param name="dieCombosToGain">The DieCombo list of what to gain.</param>
        /// <param name="mustCoverArmorBox"><c>true</c> if the gained Die must cover a face of the Die in the user's armor box.</param>
        /// <param name="quantity">The Quantity to determine how many DieCombo effects can be done if multiple valid choices.</param>
        public GainDiceEffectController(GameController gameController, Effect effect, IEnumerable<DieCombo> dieCombosToGain, bool mustCoverArmorBox, Quantity quantity, Beneficiary beneficiary)
            : base(gameController, effect, null)
        {
            _dieCombosToGain = dieCombosToGain;
            this.MustCoverArmorBox = mustCoverArmorBox;
            this.Quantity = quantity;
            this.Beneficiary = beneficiary;

            // Set a default Quantity of All if it was left null
            if (this.Quantity == null)
            {
                this.Quantity = new Quantity(NumberType.All);
            }
        }

        /// <summary>
        /// Called when a card is being used and this effect method needs to be performed.
        /// </summary>
        public override void DoEffect()
        {
            _gainableDieCombos = new List<DieCombo>();
            HeroCardController ownerHero = GetBeneficiaryHero();

            if (DieCombosToGain.Count() == 0)
            {
                Log.Warning("GainDiceEffectController.Count() was called, but it had no DieCombos to gain.");
            }

            // Do nothing if we are only gaining payment-valued dice and have no payment dice
            if (_dieCombosToGain.All(dc => dc.PaymentValue) && this.PaymentDice == null)
            {
                Log.Debug("Did not have payment die to gain Die.");
                return;
            }

            // If we have a payment die, use it to change the DieValue as appropriate
            if (this.PaymentDice != null && this.PaymentDice.Count() > 0)
            {
                int paymentValue;

                paymentValue = this.PaymentDice.Where(d => d.DieValue.HasValue).Select(d => d.DieValue.Value).Sum();
                paymentValue = Math.Max(1, paymentValue);               // Ensure PaymentValue is always at least one
                paymentValue = Math.Min(paymentValue, 6);   // Ensure payment value is never greater than the max value

                _dieCombosToGain.Where(dc => dc.PaymentValue).ForEach(dc => dc.SetDieValue(paymentValue));
            }

            // See if we are gaining {Wounds} and have any to gain.
            if (ownerHero != null)
            {
                IEnumerable<DieCombo> dieCombosToUse = _dieCombosToGain.Where(dc => dc.WoundsValue);

                if (dieCombosToUse.Count() > 0)
                {
                    int woundValue = ownerHero.Wounds;
                    if (woundValue > 0)
                    {
                        woundValue = Math.Max(1, woundValue);
                        woundValue = Math.Min(6, woundValue);
                        foreach (DieCombo dc in dieCombosToUse)
                        {
                            dc.SetDieValue(woundValue);
                        }
                    }
                    // No wounds, do the child effect instead
                    else if (ChildEffectPolicy == ChildEffectPolicy.ParentCallsChild && ChildEffectController != null)
                    {
                        DoChildEffect();
                    }
                }
            }

            // Gain all DieCombos
            if (Quantity.IsAll)
            {
                Log.Debug("Doing GainDice for all {0} DieCombos we can.", DieCombosToGain.ToOutputString());

                // Gain all DieCombos possible
                GainDice(DieCombosToGain);
            }
            // If we have a maximum of a single dice we can gain,
            // we may need to find which DieCombo is available first.
            else if (Quantity.IsExactly)
            {
                // If we can gain only one dice, and are asked to find
                // just one we can get, do that. Otherwise, prompt the
                // user to select what it is they want to gain.
                if (Quantity.MaximumNumber.HasValueWhere(i => i == 1))
                {
                    Dictionary<DieCombo, Die> dieCombosDict = new Dictionary<DieCombo, Die>();

                    // If all DieType values are known
                    if (DieCombosToGain.All(dc => dc.DieType.HasValue))
                    {
                        Log.Debug("GainDice: Had exactly one dice, and want to find first available DieType specified.");

                        // (Example: {DieRoll}{Dice}) For each DieCombo I want to gain
                        foreach (DieCombo dieCombo in this.DieCombosToGain)
                        {
                            if (dieCombo.DieType.HasValue)
                            {
                                // Match each Die in GeneralSupply to ones that match this DieType
                                Die foundDie = GeneralSupply.FindDieAtLocation(d => d.DieType == dieCombo.DieType.Value);

                                // If none are in GeneralSupply, find the Die in a Hero Dice Collection or the player DiePool
                                if (foundDie == null)
                                {
                                    Log.Debug("No available die of type {0} in general supply, searching defending hero collections.", dieCombo.DieType.ToString());


                                    if (dieCombo.DieType.HasValue && FindDiscardableDice(d => dieCombo.DieType.Value == d.DieType).Count() > 0)
                                    {
                                        dieCombosDict.Add(dieCombo, foundDie);
                                    }
                                }
                                // If we found one in GeneralSupply, add that
                                else
                                {
                                    Log.Debug("GainDice: Found available die, adding to DieCombos, where DieType is known.");

                                    dieCombosDict.Add(dieCombo, foundDie);
                                }
                            }
                        }
                    }
                    // DieType is unknown, but it has a value ({Value} YourDice Value)
                    else if (DieCombosToGain.Count() == 1 && DieCombosToGain.All(dc => !dc.DieType.HasValue))
                    {
                        // But, we know the value for it
                        if (DieCombosToGain.All(dc => dc.DieValue.HasValue))
                        {
                            int newValue = DieCombosToGain.First().DieValue.Value;

                            Log.Debug("GainDice: Had exactly one dice, and want to find first available DieType specified, where die value is known.");

                            // For each DieType
                            foreach(DieType dieType in Enum.GetValues(typeof(DieType)))
                            {
                                Die foundDie = GeneralSupply.FindDieAtLocation(d => d.DieType == dieType); // Attempt to get it from general supply first
                                
                                if (foundDie == null)
                                {
                                    // Find the first discardable one
                                    foundDie = FindDiscardableDice(d => d.DieType == dieType).FirstOrDefault();
                                }

                                // If we found the DieType's Die in general supply or a hero collection
                                if (foundDie != null)
                                {
                                    // Create the DieCombo and assign it
                                    DieCombo foundDieCombo = new DieCombo(dieType, newValue);

                                    dieCombosDict.Add(foundDieCombo, foundDie);
                                }
                            }
                        }
                    }

                    // If we have multiple options, prompt user to do one
                    if (dieCombosDict.Keys.Count() > 1)
                    {
                        List<EffectChoice> choices = new List<EffectChoice>();

                        for (int i = 0; i < dieCombosDict.Count(); i++)
                        {
                            var keyValuePair = dieCombosDict.ElementAt(i);
                            string s = keyValuePair.Key.ToOutputString();

                            if (s != "")
                            {
                                _gainableDieCombos.Add(keyValuePair.Key);
                                int lastIndex = _gainableDieCombos.Count() - 1;
                                Action step = () => { DoEffect(lastIndex); };

                                choices.Add(new EffectChoice(s, step, i));
                            }
                        }

                        if (choices.Count() > 0)
                        {
                            ActivateSelectEffect(this, choices, ownerHero.ToEnumerable());
                        }
                    }
                    // Else, one option; gain it now
                    else if (dieCombosDict.Keys.Count() == 1)
                    {
                        GainDice(dieCombosDict.Keys);
                    }
                }
                // No other amounts of Exactly supported yet
                else
                {
                    Log.Warning("GainDiceEffectController: Quantity type not yet supported: " + Quantity);
                }
            }
            else
            {
                Log.Warning("GainDiceEffectController: Quantity type not yet supported: " + Quantity);
            }
        }

        /// <summary>
        /// Determines the hero that will gain dice.
        /// </summary>
        /// <returns>The hero gaining dice.</returns>
        HeroCardController GetBeneficiaryHero()
        {
            HeroCardController beneficialHero = OwnerHeroCardController;

            if (this.Beneficiary == Engine.Beneficiary.Partner)
            {
                beneficialHero = FindPartner(OwnerHeroCardController);
            }

            return beneficialHero;
        }

        /// <summary>
        /// Called when a card is being used and this effect method needs to be performed
        /// with a specific choosen value.
        /// </summary>
        public override void DoEffect(int choiceIndex)
        {
            // Gain the chosen DieType
            DieCombo[] diceToGain = new DieCombo[] { _gainableDieCombos.ElementAt(choiceIndex) };
            Log.Debug("GainDiceEffectController: Chose DieType at index {0}: {1}", choiceIndex.ToString(), _gainableDieCombos.ElementAt(choiceIndex).ToOutputString());

            GainDice(diceToGain);
        }

        /// <summary>
        /// Gains the given dice.
        /// </summary>
        /// <param name="diceToGain">Dice to gain.</param>
        void GainDice(IEnumerable<DieCombo> diceToGain)
        {
            HeroCardController beneficialHero = OwnerHeroCardController;

            if (this.Beneficiary == Engine.Beneficiary.Partner)
            {
                beneficialHero = FindPartner(beneficialHero);
            }

            // List of all dice actually gained
            List<Die> diceGained = new List<Die>();

            Log.Debug("Gaining DieCombo: {0}", diceToGain.ToOutputString());

            // Gain designated die combos
            GainDice(beneficialHero, diceToGain, 0, diceGained, this.MustCoverArmorBox, (IEnumerable<Die> d) => this.EffectDice = diceGained);
        }

        /// <summary>
        /// Can the effect be activated now?
        /// </summary>
        public override bool CanBeActivatedNow()
        {
            // If we can't add to armor box, return false
            if (MustCoverArmorBox)
            {
                // Find all active choice boxes matching criteria
                if (FindActiveChallengeBoxes(cbc => cbc.IsArmor).Count() < 1)
                {
                    Log.Debug("GainDiceEffect: No available armor challenge boxes, cannot use effect.");
                    return false;
                }
            }

            return base.CanBeActivatedNow();
        }

        /// <summary>
        /// Can the effect be enabled now?
        /// </summary>
        public override bool CanBeEnabledNow()
        {
            if (MustCoverArmorBox)
            {
                if (!DoAnyArmorBoxesHaveSpaceForMoreDice())
                {
                    Log.Debug("GainDiceEffect wants armor box die but no armor boxes have space anyway.");
                    return false;
                }
            }

            // If there are no DieCombos to gain, return false
            if (DieCombosToGain.Count() == 0)
            {
                Log.Debug("SpecificDice has no DieCombos.");
                return false;
            }

            if (_dieCombosToGain.All(dc => dc.WoundsValue) && GetBeneficiaryHero().Wounds == 0 && ChildEffectController != null)
            {
                Log.Debug("SpecificDice is all wounds which is 0, and ChildEffect exists, so calling ChildEffect.CanBeEnabledNow()");
                return ChildEffectController.CanBeEnabledNow();
            }

            return base.CanBeEnabledNow();
        }

        /// <summary>
        /// Determines whether this instance is effect limited by peril.
        /// </summary>
        /// <returns><c>true</c> if this instance is effect limited by perilous challenge; otherwise, <c>false</c>.</returns>
        public override bool IsEffectLimitedByPeril()
        {
            if (IsCurrentChallengePeril())
            {
                var dieType = CurrentPerilOptionDieType;
                if (dieType.HasValue)
                {
                    // If any option is a specific die type and it is not a
                    // normal a heroic roll or the perilous die type, then
                    // this effect is limted
                    if (DieCombosToGain.Where(dc => dc.DieType.HasValue).Any(dc => dc.DieType.Value != DieType.Heroic && dc.DieType.Value != dieType.Value))
                    {
                        return true;
                    }
                }
            }

            // None of the DieCombos are DieTypes that must be made, so we can't be limited
            return base.IsEffectLimitedByPeril();
        }

        /// <summary>
        /// The string representation of the EffectController for outputting purposes.
        /// </summary>
        public override string ToOutputString()
        {
            string s = "";
            foreach (DieCombo dc in DieCombosToGain)
            {
                s += dc.ToOutputString();
            }

            if (s != "")
            {
                return s;
            }

            return base.ToOutputString();
        }
    }
}

/*
 * Offers the player a choice to convert a fixed amount of experience into potion tokens. Each
 * activation performs one conversion and then switches the option off when no further conversion
 * is possible, so the player can pick it again while enough experience remains.
 */
using System;
using System.Collections.Generic;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ConvertExperienceToPotionActivation : Activation
    {
        public int AmountOfExperienceNeeded { get; private set; }

        public int NumberOfPotions { get; private set; }
        
        public ConvertExperienceToPotionActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, int experienceNeeded, int numberOfPotions)
            : base(gameController, source, decisionMakers, null, false, true, null)
        {
            this.AmountOfExperienceNeeded = experienceNeeded;
            this.NumberOfPotions = numberOfPotions;
        }

        public override void DoActivation()
        {
            ConvertExperienceToPotion(AmountOfExperienceNeeded, NumberOfPotions);

            // This check runs after the conversion, so it sees the experience that is left and
            // keeps the option only while another round can be paid for.
            if (!CanConvertExperiencePointsToPotionTokens())
            {
                DeactivateSelf();
            }
        }

        public override string ToFriendlyString()
        {
            // Only "token" is made singular or plural; "experience points" is always written in
            // the plural.
            string tokens = NumberOfPotions.ToString_SingularOrPlural("token", "tokens");
            return "Convert " + AmountOfExperienceNeeded + " experience points to " + NumberOfPotions + " potion " + tokens + ".";
        }
    }
}

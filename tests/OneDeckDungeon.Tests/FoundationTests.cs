/*
 * Pins two small engine rules: how DieCombo reads a die type and value from its identifier and
 * which dice it accepts, and how Die keeps an adjusted value on the die's faces.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using Xunit;

namespace OneDeckDungeon.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void DieComboParsesTypeAndValueAndMatchesOnlyWhatItNames()
        {
            var combo = new DieCombo("Magic5");
            Assert.Equal(DieType.Magic, combo.DieType);
            Assert.Equal(5, combo.DieValue);
            Assert.True(combo.DoesMatchCombo(DieType.Magic, 5));
            Assert.False(combo.DoesMatchCombo(DieType.Magic, 4));
            Assert.False(combo.DoesMatchCombo(DieType.Strength, 5));

            // A lowercase "payment" identifier still parses: it sets PaymentValue, and an Agility
            // die showing 2 satisfies it.
            var payment = new DieCombo("agilitypayment");
            Assert.True(payment.PaymentValue);
            Assert.True(payment.DoesMatchCombo(DieType.Agility, 2));
        }

        [Fact]
        public void DieValueAdjustmentStaysOnTheDie()
        {
            // Adjustments clamp to the face range: 5 + 3 stops at 6, and 6 - 9 stops at 1.
            var die = new Die(DieType.Strength);
            die.SetValue(5);
            die.AdjustValue(3);
            Assert.Equal(6, die.CurrentValue);
            die.AdjustValue(-9);
            Assert.Equal(1, die.CurrentValue);
        }
    }
}

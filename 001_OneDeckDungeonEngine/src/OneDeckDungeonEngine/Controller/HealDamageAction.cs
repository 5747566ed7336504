/*
 * Removes wounds from either a hero or a boss, then records the target's current health afterward.
 * Each constructor sets exactly one target and caps the healing at that target's wounds at the
 * moment the action is built. Only the hero constructor accepts a response callback, which the
 * base class runs after the action.
 */
using System;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// This action handle the game's state after a Hero Card or a Boss is healed for an amount
    /// It will remove wounds, up to the number of wounds it has.
    /// </summary>
    public class HealDamageAction : GameAction
    {
        public HeroCardController HeroBeingHealed { get; private set; }
        public BossController BossBeingHealed { get; private set; }

        public int AmountOfHealing { get; private set; }

        /// <summary>
        /// Null until DoAction runs; only the field for the healed kind of target is ever set.
        /// </summary>
        public int? HeroCurrentHealthAfterAction  {get;private set;}
        public int? BossCurrentHealthAfterAction { get; private set; }

        public HealDamageAction(GameController gameController, Game game, BaseController source, HeroCardController heroBeingHealed, int amount, Action<GameAction> response)
            : base(gameController, game, source)
        {
            this.HeroBeingHealed = heroBeingHealed;
            // A hero with 2 wounds healed for 5 gets 2. The cap is taken at construction, so
            // wounds that change before DoAction runs are not taken into account.
            this.AmountOfHealing = Math.Min(HeroBeingHealed.Wounds, amount);
            AddResponse(response);
        }

        /// <summary>
        /// Heal a boss.
        /// </summary>
        public HealDamageAction(GameController gameController, Game game, BaseController source, BossController bossBeingHealed, int amount)
            : base(gameController, game, source)
        {
            this.BossBeingHealed = bossBeingHealed;
            // Same cap for a boss: a boss with 1 wound healed for 3 gets 1.
            this.AmountOfHealing = Math.Min(BossBeingHealed.Wounds, amount);
        }

        public override void DoAction()
        {
            if (HeroBeingHealed != null)
            {
                HeroCard heroCard = FindHeroCard(HeroBeingHealed);
                if (heroCard != null)
                {
                    // A negative wound adjustment removes wounds. If no model matches, nothing
                    // changes, but the health is still recorded below.
                    heroCard.AdjustWounds(-AmountOfHealing);
                }
            }
            else if (BossBeingHealed != null)
            {
                Boss boss = FindBoss(BossBeingHealed);
                if (boss != null)
                {
                    boss.AdjustWounds(-AmountOfHealing);
                }
            }

            // Health is read from the controller after the adjustment, whether or not a model was
            // found.
            if (HeroBeingHealed != null) {
                HeroCurrentHealthAfterAction = HeroBeingHealed.CurrentHealth;
            }
            else if (BossBeingHealed != null) {
                BossCurrentHealthAfterAction = BossBeingHealed.CurrentHealth;
            }
        }

        public override string ToFriendlyString()
        {
            string wounds = AmountOfHealing.ToString_SingularOrPlural("wound", "wounds");
            if (HeroBeingHealed != null)
            {
                return "[" + SourceString + "]: " + HeroBeingHealed.Title + " heals " + AmountOfHealing + " " + wounds + "; now has " + HeroBeingHealed.CurrentHealth + " current health.";
            }
            else if (BossBeingHealed != null)
            {
                return "[" + SourceString + "]: " + BossBeingHealed.Title + " heals " + AmountOfHealing + " " + wounds + "; now has " + BossBeingHealed.CurrentHealth + " current health.";
            }

            // Reached only when neither target was set; the message is both logged and returned.
            const string msg = "HealDamageAction: No one heals damage because both HeroBeingHealed and BossBeingHealed were null!";
            Log.Warning(msg);
            return msg;
        }
    }
}

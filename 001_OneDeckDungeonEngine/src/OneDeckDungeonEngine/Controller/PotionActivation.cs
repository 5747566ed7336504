/*
 * Offers use of one potion as a player choice. Its enabled state combines the base activation
 * check, whose criteria here reject the GameController object, with the potion's own
 * CanBeEnabledNow. Activating it uses the potion, clears the automatic flag, and deactivates the
 * option once the game reports that the potion can no longer be activated.
 */
using System;
using System.Collections.Generic;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PotionActivation : Activation
    {
        public PotionController PotionController { get; private set; }
        /// <summary>
        /// Set before an activation to mark the use as automatic; DoActivation resets it to false
        /// after each use.
        /// </summary>
        public bool IsBeingUsedAutomatically { get; set; }
        
        public PotionActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, PotionController potion)
            : base(gameController, source, decisionMakers, null, potion.IsPersistent, true, null)
        {
            this.PotionController = potion;

            // The enabled state is computed once here; later changes go through
            // ShouldBeEnabledNow.
            IsEnabled = ShouldBeEnabledNow();
        }

        public override bool ShouldBeEnabledNow(Func<object, bool> criteria = null)
        {
            if (criteria == null)
            {
                // A null criteria accepts everything, so only the GameController exclusion and the
                // potion check apply.
                criteria = o => true;
            }
            // The null check comes first, so the potion's CanBeEnabledNow is never called without
            // a potion.
            return (PotionController != null && base.ShouldBeEnabledNow(o => o != GameController && criteria(o)) && PotionController.CanBeEnabledNow());
        }

        public override void DoActivation()
        {
            UsePotion(this.PotionController, this.IsBeingUsedAutomatically);
            // Reset so that the next manual activation is not treated as automatic.
            IsBeingUsedAutomatically = false;

            // Checked after the use, so a persistent potion that can still be used keeps its
            // activation.
            if (!GameController.CanBeActivatedNow(PotionController))
            {
                DeactivateSelf();
            }
        }

        public bool IsEffectLimitedByPeril()
        {
            return PotionController.IsEffectLimitedByPeril();
        }

        public override string ToFriendlyString()
        {
            // Disabled options stay listed but carry a marker.
            string d = IsEnabled ? "" : " [Disabled]";
            return "Use a potion: " + PotionController.Body + d;
        }

        public override string ToString()
        {
            return string.Format("[PotionActivation: PotionController={0}, IsBeingUsedAutomatically={1}]", PotionController, IsBeingUsedAutomatically);
        }
    }
}

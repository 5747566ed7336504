/*
 * Offers a hero's Heroic Feat as a choice to the given decision makers, tagged with the reason it
 * is offered. When chosen, it deactivates itself and then calls UseHeroicFeat with the stored feat
 * controller. IsEffectLimitedByAvailableDice passes the question to the feat controller, handing
 * it this activation.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class HeroicFeatActivation : Activation
    {
        public HeroicFeatController HeroicFeatController { get; private set; }

        public HeroicFeatReason HeroicFeatReason { get; private set; }

        public HeroicFeatActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, HeroicFeatController feat,
            HeroicFeatReason reason, Action<Activation> response)
            : base(gameController, source, decisionMakers, response)
        {
            HeroicFeatController = feat;
            HeroicFeatReason = reason;
        }

        public override void DoActivation()
        {
            // Deactivating first means the offer is no longer pending while the feat resolves.
            DeactivateSelf();
            UseHeroicFeat(HeroicFeatController);
        }

        public override string ToFriendlyString()
        {
            return "Use Heroic Feat: " + HeroicFeatController.ToFriendlyString();
        }

        public bool IsEffectLimitedByAvailableDice()
        {
            return HeroicFeatController.IsEffectLimitedByAvailableDice(this);
        }
    }
}

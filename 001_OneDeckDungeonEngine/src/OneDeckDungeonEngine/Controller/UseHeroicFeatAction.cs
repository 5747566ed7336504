/*
 * A game action that runs a hero's Heroic Feat and has two entry points. A fresh use adds a
 * use-heroic-feat flow entry to the game and then runs the feat's effect. The flow-info
 * constructor and the DoAction overload instead find the feat from a given flow and run the effect
 * with that flow. The action counts as resolved only once neither it nor the feat has pending
 * activations, and it always asks for a save afterwards.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class UseHeroicFeatAction : GameAction
    {
        /// <summary>
        /// The hero is derived from the feat, so it needs HeroicFeatBeingUsed to be set.
        /// </summary>
        public HeroCardController HeroUsingHeroicFeat
        {
            get
            {
                return HeroicFeatBeingUsed.OwnerHeroCardController;
            }
        }

        public HeroicFeatController HeroicFeatBeingUsed { get; private set; }

        public UseHeroicFeatAction(GameController gameController, Game game, BaseController source, HeroicFeatController feat)
            : base(gameController, game, source)
        {
            HeroicFeatBeingUsed = feat;
        }

        public UseHeroicFeatAction(GameController gameController, Game game, FlowInfo flow)
            : base(gameController, game, flow)
        {
            HeroicFeatBeingUsed = FindHeroicFeatController(flow.HeroicFeat);
        }

        public override void DoAction()
        {
            HeroicFeat heroicFeat = (HeroicFeat)HeroicFeatBeingUsed.BaseModel;
            // The stored flow entry is kept on the action before the effect runs.
            FlowInfo = Game.AddUseHeroicFeatFlowInfo(heroicFeat, heroicFeat);
            DoEffect(HeroicFeatBeingUsed);
        }

        public override void DoAction(FlowInfo flowInfo)
        {
            DoEffect(HeroicFeatBeingUsed, flowInfo);
        }

        public override bool IsResolved()
        {
            return !HasActivations(this) && !HasActivations(HeroicFeatBeingUsed);
        }

        public override string ToFriendlyString()
        {
            return HeroUsingHeroicFeat.Title + " used their Heroic Feat! (" + HeroicFeatBeingUsed.ToFriendlyString() + ")";
        }

        public override bool ShouldSaveAfterAction()
        {
            return true;
        }
    }
}

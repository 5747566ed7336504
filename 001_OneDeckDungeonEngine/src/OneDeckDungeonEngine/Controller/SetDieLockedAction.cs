/*
 * When run, locks or unlocks a single die by passing SetLocked to the die's SetDieLocked. The log
 * text names the die and the flag.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetDieLockedAction : GameAction
    {
        public Die DieBeingSet { get; private set; }
        /// <summary>
        /// True locks and false unlocks, so this one action type covers both directions.
        /// </summary>
        public bool SetLocked { get; private set; }

        public SetDieLockedAction(GameController gameController, Game game, BaseController source, Die dieBeingSet, bool setLocked) : base(gameController, game, source)
        {
            this.DieBeingSet = dieBeingSet;
            this.SetLocked = setLocked;
        }

        public override void DoAction()
        {
            this.DieBeingSet.SetDieLocked(this.SetLocked);
        }
        public override string ToFriendlyString()
        {
            return "Setting Die.IsLockedByEffect to " + this.SetLocked + ": " + this.DieBeingSet.ToFriendlyString();
        }
    }
}

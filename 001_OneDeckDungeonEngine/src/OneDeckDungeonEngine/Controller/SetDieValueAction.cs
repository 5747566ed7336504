/*
 * A game action that sets a die to an absolute value instead of adjusting it. The constructor
 * clamps any given value into 1 to 6, so 0 becomes 1 and 9 becomes 6. A null value passes through
 * unchanged to SetValue when DoAction runs.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SetDieValueAction : GameAction
    {
        public Die DieSettingValue { get; private set; }

        public int? ValueBeingSet { get; private set; }

        public SetDieValueAction(GameController gameController, Game game, BaseController source, Die die, int? value)
            : base(gameController, game, source)
        {
            DieSettingValue = die;
            ValueBeingSet = value;
            
            //Clamp value between 1 and 6.
            if (value.HasValue)
            {
                ValueBeingSet = Math.Max(1, value.Value);
                ValueBeingSet = Math.Min(ValueBeingSet.Value, 6);
            }
        }

        public override void DoAction()
        {
            DieSettingValue.SetValue(ValueBeingSet);
        }

        public override string ToFriendlyString()
        {
            return "Set the die's value to " + ValueBeingSet + ".";
        }
    }
}

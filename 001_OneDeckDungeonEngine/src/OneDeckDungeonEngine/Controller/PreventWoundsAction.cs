/*
 * A game action that reduces the wounds of a pending damage action. The constructor caps the
 * prevention at the damage amount at that moment, so trying to prevent 3 of 2 wounds prevents 2.
 * DoAction applies the reduction as a negative adjustment and records the prevented count in the
 * journal.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PreventWoundsAction : GameAction
    {
        public TakeDamageAction TakeDamageAction { get; private set; }

        public int NumberOfWoundsBeingPrevented { get; private set; }

        public PreventWoundsAction(GameController gameController, Game game, BaseController source, TakeDamageAction action, int woundsPrevented)
            : base(gameController, game, source)
        {
            TakeDamageAction = action;
            NumberOfWoundsBeingPrevented = Math.Min(woundsPrevented, action.AmountOfDamage);
        }

        public override void DoAction()
        {
            TakeDamageAction.AdjustDamageAmount(-NumberOfWoundsBeingPrevented);
            Journal.RecordPreventWoundsEntry(Game, NumberOfWoundsBeingPrevented, SourceModel);
        }

        public override string ToFriendlyString()
        {
            // The total shown is the damage's original amount, not the amount after reduction.
            return SourceString + " prevented " + NumberOfWoundsBeingPrevented + " out of " + TakeDamageAction.OriginalAmountOfDamage + " wounds.";
        }
    }
}

/*
 * Swaps the current values of two dice as a single game action, keeping both earlier values so
 * ToFriendlyString can report the change.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SwapDiceValuesAction : GameAction
    {
        public Die FirstDie { get; private set; }

        public int? FirstDieValueBeforeSwapped { get; private set; }

        public Die SecondDie { get; private set; }

        public int? SecondDieValueBeforeSwapped { get; private set; }

        public SwapDiceValuesAction(GameController gameController, Game game, BaseController source, Die die1, Die die2)
            : base(gameController, game, source)
        {
            this.FirstDie = die1;
            this.SecondDie = die2;
        }

        public override void DoAction()
        {
            // Both values are read before either die is set; setting first would overwrite the
            // value the second die needs.
            FirstDieValueBeforeSwapped = FirstDie.CurrentValue;
            SecondDieValueBeforeSwapped = SecondDie.CurrentValue;
            //Set a current value directly to avoid over reacting to things like rolled action triggers
            SetDieValue(FirstDie, SecondDieValueBeforeSwapped);
            SetDieValue(SecondDie, FirstDieValueBeforeSwapped);
        }

        public override string ToFriendlyString()
        {
            // Reads the dice after the swap, so the text is meaningful only once DoAction has run.
            return "Swapped values of two dice. " + FirstDie.DieType + " " + FirstDieValueBeforeSwapped + " became " + FirstDie.CurrentValue + " and " + SecondDie.DieType + " " + SecondDieValueBeforeSwapped + " became " + SecondDie.CurrentValue + ".";
        }
    }
}

/*
 * Lets the player pick a number by clicking a highlighted die, whose current value is given to the
 * activation before it proceeds. Deactivate recomputes the same dice and removes their highlights.
 */
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectNumberActivationView : ActivationView
    {
        public DiceUIPanel DiceUIPanel;

        /// <summary>
        /// All pool dice are offered unless the source is an effect with an owning hero card; in
        /// that case only that hero's dice pool is used.
        /// </summary>
        IEnumerable<Die> FindDice(SelectNumberActivation selectNumber)
        {
            IEnumerable<Die> dice = selectNumber.GameController.DiceInDicePools;

            if (selectNumber.Source is EffectController)
            {
                EffectController effectController = selectNumber.Source as EffectController;
                if (effectController.OwnerHeroCardController != null)
                {
                    dice = effectController.OwnerHeroCardController.DicePool.Dice;
                }
            }
            return dice;
        }
        public override void Activate(Activation activation)
        {
            var selectNumber = activation as SelectNumberActivation;

            var dice = FindDice(selectNumber);

            foreach (var d in dice)
            {
                DiceUIPanel.HighlightDie(d, true, 
                    clickedDie =>
                    {
                        // CurrentValue is nullable, and .Value requires the clicked die to have a
                        // value, such as after a roll.
                        selectNumber.GiveInfo(clickedDie.CurrentValue.Value);
                        ProceedWithActivation(selectNumber);
                    });
            }
        }

        public override bool Deactivate(Activation activation)
        {
            var dice = FindDice(activation as SelectNumberActivation);

            foreach (var d in dice)
            {
                DiceUIPanel.HighlightDie(d, false);
            }

            return true;
        }
    }
}

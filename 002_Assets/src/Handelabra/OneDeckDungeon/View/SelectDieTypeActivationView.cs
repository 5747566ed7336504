/*
 * Lets the player choose a die type, either from the dice supply panel or by clicking a
 * highlighted pool die of an offered type. Both paths give that type to the activation and
 * proceed. While active, the supply canvas overrides sorting so it shows above the dimming panel.
 * Deactivate undoes the dimming, sorting and highlights.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectDieTypeActivationView : ActivationView
    {
        public DiceUIPanel DiceUIPanel;
        public DiceSupplyPanel DiceSupplyPanel;
        public DimmingPanel DimmingPanel;

        /// <summary>
        /// Recomputes the pool dice whose type is among the choices, so Activate and Deactivate
        /// touch the same set as long as the pools have not changed.
        /// </summary>
        IEnumerable<Die> FindDice(SelectDieTypeActivation selectDieType)
        {
            var dice = selectDieType.GameController.DiceInDicePools;
            dice = dice.Where(d => selectDieType.DieTypeChoices.Contains(d.DieType));
            return dice;
        }

        public override void Activate(Activation activation)
        {
            var selectDieType = activation as SelectDieTypeActivation;

            DimmingPanel.Show();
            DiceSupplyPanel.Canvas.overrideSorting = true;
            DiceSupplyPanel.ConfigureWithSelectDieTypeActivation(selectDieType, dieType => {
                selectDieType.GiveInfo(dieType);
                ProceedWithActivation(activation);
            });

            var dice = FindDice(selectDieType);

            foreach(var d in dice)
            {
                DiceUIPanel.HighlightDie(d, true, 
                    clickedDie =>
                    {
                        // The clicked die only stands for its type; its value is not passed on.
                        selectDieType.GiveInfo(clickedDie.DieType);
                        ProceedWithActivation(selectDieType);
                    });
            }
        }

        public override bool Deactivate(Activation activation)
        {
            DimmingPanel.Hide();
            DiceSupplyPanel.Canvas.overrideSorting = false;
            DiceSupplyPanel.Deactivate(activation as SelectDieTypeActivation);

            var dice = FindDice(activation as SelectDieTypeActivation);

            foreach (var d in dice)
            {
                DiceUIPanel.HighlightDie(d, false);
            }

            return true;
        }
    }
}

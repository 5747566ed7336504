/*
 * Runs a dice roll in a dice box. The dice to roll are highlighted in the dice panel, and the box
 * holding the first of them gets two callbacks. Once the roll is done, the face values are read
 * back and given to the activation. Deactivate and SetEnabled only change the highlights.
 */
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using DiceMaster;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class RollDiceActivationView : ActivationView
    {
        public DiceUIPanel DiceUIPanel;

        public override void Activate(Activation activation)
        {
            RollDiceActivation rda = activation as RollDiceActivation;

            foreach (Die die in rda.DiceToRoll)
            {
                DiceUIPanel.HighlightDie(die, activation.IsEnabled, null);
            }

            // The first die alone picks the box, so every die in DiceToRoll is looked up in that
            // box; First throws if the list is empty.
            DiceBox diceBox = GameViewController.FindDiceBox(rda.DiceToRoll.First());

            diceBox.ConfigureWithActivation(rda, delegate
            {
                // The first callback clears the highlights and any undo files tied to this
                // activation. The second, below, gathers the results.
                DiceUIPanel.RemoveAllHighlights(rda.DiceToRoll);

                GameViewController.ClearUndoFilesIfNecessary(activation);
            }
            , delegate
            {
                Dictionary<Die, int> results = new Dictionary<Die, int>();
                foreach (Die die in rda.DiceToRoll)
                {
                    DiceMaster.Dice diceObject = diceBox.FindDie(die);
                    if (diceObject != null)
                    {
                        // A die with no matching dice object is logged and left out, so results
                        // can hold fewer entries than DiceToRoll.
                        int value = diceObject.GetLastNumber();
                        results[die] = value;

                        ODDSocialHelper.RecordDieRoll(rda, value);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Could not find rolled die: " + die);
                    }
                }

                rda.GiveInfo(results);

                ProceedWithActivation(rda);
            });
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            RollDiceActivation rda = activation as RollDiceActivation;
            foreach (Die die in rda.DiceToRoll)
            {
                DiceUIPanel.HighlightDie(die, enabled, null);
            }
        }

        public override bool Deactivate(Activation activation)
        {
            RollDiceActivation rda = activation as RollDiceActivation;

            DiceUIPanel.RemoveAllHighlights(rda.DiceToRoll);
            return true;
        }
    }
}

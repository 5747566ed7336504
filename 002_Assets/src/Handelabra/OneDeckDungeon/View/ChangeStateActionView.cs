/*
 * Updates the view around a change of game state. Before the change, entering Explore or
 * StartOfTurn removes damage tokens from Caliana's panel. After it, the state panel, active panel,
 * skills, potion text and activation displays are refreshed, the exploration panel is rebuilt only
 * for OpenDoor or Descend, and the change goes to ODDSocialHelper before processing finishes.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using System;
using UnityEngine;

using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    public class ChangeStateActionView : GameActionView
    {
        public ExplorationPanel ExplorationPanel;
        public HeroesPanel HeroesPanel;
        public PotionPanel PotionPanel;
        public StatePanel StatePanel;

        public override void WillPerformAction(GameAction action)
        {
            var trueAction = action as ChangeStateAction;

            if(trueAction.ToStateController.StateType == StateType.Explore
                || trueAction.ToStateController.StateType == StateType.StartOfTurn)
            {
                // when exploration begins, remove 3 damage tokens from Caliana's panel if she is in the game
                HeroCardController cal = trueAction.GameController.FindHeroCardController(
                    h => h.Identifier == Constants.CalianaHeroIdentifier).FirstOrDefault();
                // FirstOrDefault gives null when no hero matches the identifier, so games without
                // this hero skip the panel update.
                if(cal != null)
                {
                    HeroPanel panel = HeroesPanel.FindHeroPanel(cal);
                    panel.RemoveDamageTokens(3);
                }
            }
        }

        public override void DidPerformAction(GameAction action)
        {
            var trueAction = action as ChangeStateAction;

            // Unused assets are unloaded and a full garbage collection is forced at every state
            // change, before the new state is displayed.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            StatePanel.DisplayState(trueAction.ToStateController.State, false);

            if (trueAction.ToStateController.StateType == StateType.OpenDoor
                || trueAction.ToStateController.StateType == StateType.Descend)
            {
                ExplorationPanel.ConfigureWithGame(action.GameController);
            }

            GameViewController.ShowActivePanel(false);
            HeroesPanel.RefreshSkillViews();
            PotionPanel.RefreshPotionText();
            GameViewController.UpdateActivationViewDisplays();

            ODDSocialHelper.CheckChangeStateAction(trueAction);

            FinishProcessingGameAction(action);
        }
    }

}

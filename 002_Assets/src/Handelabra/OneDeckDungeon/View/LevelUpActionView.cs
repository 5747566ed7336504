/*
 * Handles a level-up without waiting for its effect. Music is ducked for 1.5, an effect named
 * "LevelUp-" plus the dungeon identifier plays, and the level panel is set to the next level
 * before the action finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class LevelUpActionView : GameActionView
    {
        public LevelPanel LevelPanel;

        public override void DidPerformAction(GameAction action)
        {
            var levelUp = action as LevelUpAction;

            StartCoroutine(MusicHelper.DuckMusic(1.5f));

            // play the effect
            var dungeonName = action.GameController.DungeonCardController.Identifier;
            var effectName = "LevelUp-" + dungeonName;
            EffectsHelper.PlayEffect(effectName);

            LevelPanel.Configure(levelUp.NextLevelController);

            FinishProcessingGameAction(action);
        }
    }
}

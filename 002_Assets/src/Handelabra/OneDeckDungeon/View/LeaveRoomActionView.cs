/*
 * Handles leaving a room without any wait: it plays the leave-room effect, switches to the
 * dungeon's hallway music, resets the encounter panel, checks achievements and finishes the action
 * at once.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class LeaveRoomActionView : GameActionView
    {
        public EncounterPanel EncounterPanel;

        public override void DidPerformAction(GameAction action)
        {
            EffectsHelper.PlayEffect("Transition-LeaveRoom");

            var leaveRoomAction = action as LeaveRoomAction;
            var dungeonName = action.GameController.DungeonCardController.Identifier;
            // The music name is the dungeon identifier followed by "-Hallway".
            var musicName = dungeonName + "-Hallway";
            MusicHelper.EnsureMusicIsPlaying(musicName);
            
            EncounterPanel.ConfigureForHeroes(1, false);

            // check for achievements
            ODDSocialHelper.CheckLeaveRoomAction(leaveRoomAction);

            FinishProcessingGameAction(action);
        }
    }
}

/*
 * After experience becomes a potion, the level panel is reconfigured from the current level
 * controller and the action goes to ODDSocialHelper before processing finishes.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{

    public class ConvertExperienceToPotionActionView : GameActionView
    {
        public LevelPanel LevelPanel;

        public override void DidPerformAction(GameAction action)
        {
            LevelPanel.Configure(action.GameController.CurrentLevelController);

            ODDSocialHelper.CheckConvertExperienceToPotionAction(action as ConvertExperienceToPotionAction);
            FinishProcessingGameAction(action);
        }
    }
    
}

/*
 * Plays the same sound effect used for skills just before a heroic feat is used.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class UseHeroicFeatActionView : GameActionView
    {
        public override void WillPerformAction(GameAction action)
        {
            EffectsHelper.PlayEffect("UseSkill");
        }
    }
}

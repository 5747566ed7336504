/*
 * Action view for dice-to-heroic-die conversion; it adds no members to GameActionView.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using DiceMaster;


namespace Handelabra.OneDeckDungeon.View
{
    public class ConvertDiceToHeroicDieActionView : GameActionView
    {
    }
}

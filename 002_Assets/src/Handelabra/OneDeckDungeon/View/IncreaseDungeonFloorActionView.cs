/*
 * Empty view for IncreaseDungeonFloorAction, relying on inherited GameActionView behavior.
 */
using UnityEngine;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class IncreaseDungeonFloorActionView : GameActionView
    {
    }
}

/*
 * Declares a MonoBehaviour component with no members of its own.
 */
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.View
{
    public class LunarConsoleHelper : MonoBehaviour
    {
    }
}

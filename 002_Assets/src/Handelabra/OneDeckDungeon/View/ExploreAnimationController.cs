/*
 * Prepares the explore animation. It shows one door mesh for each door-area card that the action
 * explored, gives expansion cards their own material, raises the doors by the current floor, and
 * then starts the torch animator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.View
{
    public class ExploreAnimationController : MonoBehaviour
    {
        public Animator TorchAnimator;

        public MeshRenderer[] Doors;

        public float AnimationDuration;

        public UnityEngine.Transform DoorParent;
        public float DungeonFloorYOffset;

        public Material ForestOfShadowsDoorMaterial;

        public void RunAnimation(ExploreAction action)
        {
            TorchAnimator.speed *= GameConstants.AnimationSpeedFactor;

            for (int i = 0; i < Doors.Length; i++)
            {
                // ElementAtOrDefault returns null past the end of the door area, so extra door
                // meshes are hidden.
                CardController door = action.GameController.DoorArea.CardControllers.ElementAtOrDefault(i);
                bool shouldShow = door != null && action.DoorsExplored != null && action.DoorsExplored.Contains(door.ToEncounter());
                Doors[i].gameObject.SetActive(shouldShow);

                if (shouldShow && door.ExpansionIdentifier == "ForestOfShadows")
                {
                    Doors[i].material = ForestOfShadowsDoorMaterial;
                }
            }

            int currentFloor = action.GameController.DungeonCardController.CurrentFloorNumber;
            Vector3 position = DoorParent.position;
            // Floor 1 adds no offset; floor 3 adds twice DungeonFloorYOffset to the current
            // position.
            position.y += DungeonFloorYOffset * (currentFloor - 1);
            DoorParent.position = position;

            TorchAnimator.enabled = true;
        }
    }
}

/*
 * Shows the encounter behind the door being opened. It loads a material from Resources under
 * EncounterMaterials/ by expansion and challenge identifier, puts it on the monster mesh, scales
 * each animator's speed by the game's speed factor and enables the animators. Cleanup detaches and
 * unloads that material, so it must run after RunAnimation.
 */
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class EncounterAnimationController : MonoBehaviour
    {
        public Camera Camera;
        public Animator[] Animators;
        public float AnimationDuration;

        public MeshRenderer MonsterMeshRenderer;
        private Material _material;
        public void RunAnimation(OpenDoorAction action)
		{
			var encounter = action.DoorBeingOpened;

			var resourcePath = string.Format("EncounterMaterials/{0}/{1}",
				encounter.ExpansionIdentifier,
				encounter.ChallengeController.Identifier);

			_material = Resources.Load<Material>(resourcePath);

			MonsterMeshRenderer.material = _material;

			// set the animation speed based on current speed settings

			foreach (var animator in Animators)
			{
				animator.speed *= GameConstants.AnimationSpeedFactor;

				animator.enabled = true;
			}
		}

		public void Cleanup()
        {
            MonsterMeshRenderer.material = null;
            
            // The renderer was cleared first, and _material holds the asset RunAnimation loaded,
            // which is the one released here.
            Resources.UnloadAsset(_material);
            _material = null;
        }
	}
}

/*
 * Settles loot after an encounter. RunState checks whether loot can be claimed, returns the
 * encounter's dice to the general supply, and then, if allowed, offers the heroes ways to take the
 * encounter card. Play then moves to EndOfEncounter.
 */
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class ClaimLootStateController : StateController
	{
		#region Constructors
		
		public ClaimLootStateController(GameController gameController, State state)
            : base(gameController, state)
        {
        }

        #endregion
		#region Implemented Abstract Methods

		public override void RunState(bool fromSavedGame)
		{
			// check whether loot can be claimed before placing the encounter's dice back in the general supply
			var lootActivation = CanClaimLoot();

			ReturnAllEncounterDiceToGeneralSupply();

			if (lootActivation)
			{
				// The card offered as loot is the encounter owning the current challenge, so a
				// current challenge controller must still exist here.
				ActivateClaimLoot(GameController.CurrentChallengeController.OwnerCardController.ToEncounter());
			}
		}

		public override StateController GetNextStateController()
		{
			return FindStateController(StateType.EndOfEncounter);
		}

		public override string ToFriendlyString()
		{
			return "Heroes decide how to take the encounter card: as Experience, as an Item, as a Skill or by Identifying a Potion.";
		}

		#endregion
	}
}

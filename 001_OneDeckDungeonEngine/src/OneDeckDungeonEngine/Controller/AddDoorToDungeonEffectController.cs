using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for gambit effect for general.
    /// </summary>
	public class AddDoorToDungeonEffectController : EffectController
	{
		public Condition Condition { get; private set; }
		
		public AddDoorToDungeonEffectController(GameController gameController, Effect effect) : base(gameController, effect)
		{
			StartWatchingActions();
		}
		
		//Whenever a hero flees...
		public override void AfterAction(GameAction action)
		{
			// Only flee actions count, and only while exploring is still possible.
			if(IsFleeAction(action) && CanExplore())
			{
				//If the skill has been given, activate it then add door
				if(OwnerSkillController != null)
				{
					// The continue option is registered before the skill activates, so the player
					// may decline. Taking it skips the door and deactivates everything.
					ActivateContinue(false, ContinueReason.SkipAddingDoor, (a) => { DeactivateAll(); });
					ActivateSkill (OwnerSkillController);	
				}
				else //Do not need skill activation to add door.
				{
					DoEffect();
				}
			}
		}
		
		public override void DoEffect()
		{
			AddDoorToDoorArea();
		}
	}
}

using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Sets the maximum number of doors to 3 for gambit effect for general.
    /// </summary>
	public class SetExploreLimitEffectController : EffectController
	{
		public SetExploreLimitEffectController(GameController gameController, Effect effect) 
									 : base(gameController, effect)
		{
			AddToAskList(AskType.MaximumNumberOfDoors);
		}
		
		public override int? AskForMaximumNumberOfDoors ()
		{
			// Always 3, whatever the level or heroes. Never null, so this effect always answers.
			return 3;
		}
		
	
		public override void DoEffect ()
		{
			
		}
	}
}

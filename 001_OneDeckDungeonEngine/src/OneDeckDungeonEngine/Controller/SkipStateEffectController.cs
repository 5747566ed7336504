/*
 * Before a state change into the configured state type runs, redirects it to whatever state the
 * skipped state would have led to next; e.g. if that state's next state is end of turn, the game
 * goes straight to end of turn. If no next state is found, a warning is logged and no skip is
 * made.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class SkipStateEffectController : EffectController
	{
        public StateType StateTypeToSkip { get; private set; }
        
		public SkipStateEffectController(GameController gameController, Effect effect, StateType stateToSkip)
			: base(gameController, effect)
		{
            StateTypeToSkip = stateToSkip;
			StartWatchingActions();
		}


		public override void BeforeAction(GameAction action)
		{
			if (IsChangeStateAction(action, a => a.ToStateController.StateType == StateTypeToSkip))
			{
				StateController selectedState = FindStateController(StateTypeToSkip).GetNextStateController();
                if (selectedState != null)
                {
    				SkipState(action as ChangeStateAction, selectedState);
    			}
    			else
	   			{
	   				Log.Warning("SkipStateEffectController wanted to skip the state " + StateTypeToSkip + ", but didn't know which state to go to instead!");
	   			}
			}
		}

		public override void DoEffect()
		{
		}
	}
}

using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for boss effect that limits damage dealt to the boss to 1, and only when every skull box is covered.
    /// </summary>
	public class DealDamageEffectController : EffectController
	{
		public DealDamageEffectController(GameController gameController, Effect effect) 
									 : base(gameController, effect)
		{
			AddToAskList(AskType.AmountOfSkullAdjustments);
		}
		
		public override void BeforeAction(GameAction action)
		{
			if (IsStrikingBoss(action))
			{
                TakeDamageAction takeDamageAction = (TakeDamageAction)action;
                // Value is safe because this class's override never returns null.
                int initialSkulls = AskForAmountOfSkullAdjustments(takeDamageAction.AmountOfDamage).Value;
                int skulls = takeDamageAction.AmountOfDamage + initialSkulls;
                SetTakeDamageValues(takeDamageAction, skulls);
            }
		}


		public override void DoEffect ()
		{
		}
		
		/// <summary>
		/// With 4 incoming skulls and every skull box covered, this returns -3, leaving 1.
		/// Otherwise it returns -4, leaving 0. No active skull boxes counts as covered.
		/// </summary>
		public override int? AskForAmountOfSkullAdjustments(int amountOfIncomingSkulls)
		{
			//If every challenge box with skulls is fully covered,
			if (FindActiveChallengeBoxes(cbc => cbc.HasSkulls).All(cbc => cbc.IsFullyCovered))
			{
				return 1 - amountOfIncomingSkulls;
			}
			
			return -amountOfIncomingSkulls;
		}
		
	}
}

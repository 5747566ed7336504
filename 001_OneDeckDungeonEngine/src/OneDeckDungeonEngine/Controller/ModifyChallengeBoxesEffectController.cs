using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for Rawblin King changing all Strength challenge boxes not on boss to charge style.
    /// </summary>
	public class ModifyChallengeBoxesEffectController : EffectController
	{	
		public ModifyChallengeBoxesEffectController(GameController gameController, Effect effect) 
									 : base(gameController, effect)
		{
			AddToAskList(AskType.ChallengeBoxIsArmor);
		}

        /// <summary>
        /// Changes all Strength challenge boxes not on boss to charge style.
        /// </summary>
        public override bool? AskIfChallengeBoxIsArmor (ChallengeBoxController box)
		{
			// Boss boxes are excluded. Returns null rather than false, so this effect gives no
			// answer for other boxes.
			if (box.IsStrength() && box.OwnerBossController == null)
			{
				return true;
			}
			
			return null;
		}
		

		public override void DoEffect ()
		{
			
		}
	}
}

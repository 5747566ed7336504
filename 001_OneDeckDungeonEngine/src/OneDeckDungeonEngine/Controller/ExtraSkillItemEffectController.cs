using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// Controller for Soulflame's gambit effect that lets the hero have an additional item or skill.
    /// </summary>
	public class ExtraSkillItemEffectController : EffectController
	{
		public ExtraSkillItemEffectController(GameController gameController, Effect effect) 
									 : base(gameController, effect)
		{
			AddToAskList(AskType.HeroMayBreakItemOrSkillLimit);
		}
		
		//You may equip an additional item or gain an additional skill during character step.
		public override bool? AskIfHeroMayBreakItemOrSkillLimit(HeroCardController hero)
        {
            // Uses <=, so a hero already at the limit may go one over. With a maximum of 2 items,
            // a hero holding 2 may take a third. At 3, the answer falls to the base.
            if (hero == OwnerHeroCardController && hero.NumberOfItems <= CurrentLevelController.MaximumNumberOfItems && hero.NumberOfGainedSkills <= CurrentLevelController.MaximumNumberOfSkills)
                return true;
            return base.AskIfHeroMayBreakItemOrSkillLimit(hero);
		}
	}
}

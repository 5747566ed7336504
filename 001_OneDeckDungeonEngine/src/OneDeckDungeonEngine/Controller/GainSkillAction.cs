/*
 * Gives a hero the skill on an encounter card by moving the card into that hero's skill location.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class GainSkillAction : GameAction
	{
		/// <summary>
		/// Holds the hero that receives the skill, set from heroGainingSkill.
		/// </summary>
		public HeroCardController HeroCardGainingItem { get; private set; }
		public EncounterCardController EncounterCardWithSkill { get; private set; }
		public SkillController SkillBeingGained { get { return EncounterCardWithSkill.SkillController; } }

		public GainSkillAction(GameController gameController, Game game, BaseController source,
			HeroCardController heroGainingSkill, EncounterCardController skillCard)
			:base(gameController, game, source)
		{
			HeroCardGainingItem = heroGainingSkill;
			EncounterCardWithSkill = skillCard;
		}

		public override void DoAction()
		{
			// The skill travels with its card. SkillBeingGained reads the card's SkillController,
			// so it is still available after the move.
			MoveCard(EncounterCardWithSkill, HeroCardGainingItem.SkillLocation);
		}

		public override string ToFriendlyString()
		{
			return HeroCardGainingItem.Title + " gains the skill on " + EncounterCardWithSkill.Title + ", which is " + SkillBeingGained.Title + ".";
		}
	}
}

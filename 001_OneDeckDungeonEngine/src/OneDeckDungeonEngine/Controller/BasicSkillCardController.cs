/*
 * Card controller for a basic skill card. It builds its SkillController from the card's skill once
 * at construction. It looks up the owning hero's controller afresh on every read.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class BasicSkillCardController : CardController
	{
        /// <summary>
        /// Gets the OwnerHeroCard of this card.
        /// </summary>
		public HeroCardController OwnerHeroCardController
		{
			get
			{
				// Looked up on each access through the card's OwnerHeroCard, cast to
				// BasicSkillCard.
				return FindHeroCardController(((BasicSkillCard)Card).OwnerHeroCard);
			}
		}
		
		public SkillController SkillController { get; private set; }
		
		public BasicSkillCardController(GameController gameController, BasicSkillCard card) : base(gameController, card)
		{
			SkillController = CreateSkillController(card.Skill);
			
		}
	}
}

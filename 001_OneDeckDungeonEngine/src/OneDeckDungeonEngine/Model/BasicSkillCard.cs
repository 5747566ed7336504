using System;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	/// <summary>
	/// Basic skill cards are cards that the player can use to help them adventure
	/// during a run in a dungeon. They are unlocked during a game of an expansion
	/// and can be taken into future dungeons from that expansion.
	/// </summary>
	[Serializable]
	public class BasicSkillCard : Card
	{
		#region Fields

		/// <summary>
		/// Not serialized, unlike Skill and OwnerHeroCard, so it is not restored along with the
		/// card.
		/// </summary>
		[NonSerialized]
		private BasicSkillCardDefinition _basicSkillCardDefinition;

		#endregion
		
		#region Model Properties

		public HeroCard OwnerHeroCard { get; private set; }

		public Skill Skill { get; private set; }
		
		#endregion
		
		#region Derived Properties

		public override BaseDefinition Definition
		{
			get
			{
				return _basicSkillCardDefinition;
			}
		}

		#endregion

		#region Constructors

		public BasicSkillCard(BasicSkillCardDefinition definition)
			:base(CardType.BasicSkill, definition.Identifier, definition.Title)
		{
			_basicSkillCardDefinition = definition;
			// The card owns its Skill and passes itself as the owner. The definition must be
			// non-null because the base call reads it first.
			Skill = new Skill(definition.SkillDefinition, this, false, true, false);
		}
		
		#endregion

		#region Methods

		public void SetOwnerHeroCard(HeroCard heroCard)
		{
			OwnerHeroCard = heroCard;
		}
		
		#endregion
	}
}

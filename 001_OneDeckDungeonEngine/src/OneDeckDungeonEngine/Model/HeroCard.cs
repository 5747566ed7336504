/*
 * Hero card with two sides, one for one player and one for two players; CardSide (1 or 2) selects
 * which side's stats and innate skill are active. The constructor builds the heroic feat, both
 * innate skills, four owned locations, an optional basic skill card and the talent skills, and
 * links each talent back to this hero. Skills joins the innate, basic and talent skills with
 * skills gained from encounter cards in SkillLocation. The definition is not serialized;
 * Deserialize fetches it from DefinitionCache by Identifier and reattaches it to the heroic feat.
 */
using Handelabra.OneDeckDungeon.Engine;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class HeroCard : Card
    {
        public int Wounds { get; private set; }
        public int CardSide { get; private set; }
        public HeroicFeat HeroicFeat { get; private set; }
        /// <summary>
        /// Stats come from the active side, so they change when SetCardSide switches between the
        /// one- and two-player sides.
        /// </summary>
        public int Strength { get { return HeroCardSideDefinition.Strength; }}
        public int Agility { get { return HeroCardSideDefinition.Agility; }}
        public int Magic { get { return HeroCardSideDefinition.Magic; }}
        public int Health { get { return HeroCardSideDefinition.Health; }}
        public Skill InnateSkillOnePlayer { get; private set; }
        public Skill InnateSkillTwoPlayers { get; private set; }
        public Location DicePool { get; private set; }
        public Location ItemLocation { get; private set; }
        public Location SkillLocation { get; private set; }
        public int BonusHealth { get; private set; }
        /// <summary>
        /// A new list is built on every read, ordered dice pool, items, skills, then tokens when
        /// present.
        /// </summary>
        public IEnumerable<Location> Locations
        {
            get
            {
                var locations = new List<Location>() { DicePool, ItemLocation, SkillLocation };
                if (TokenLocation != null)
                {
                    locations.Add(TokenLocation);
                }
                return locations;
            }
        }


        /// <summary>
        /// Filled once by the constructor, and only from talents that carry a skill.
        /// </summary>
        private List<Skill> _talentSkills;
        public IEnumerable<Skill> TalentSkills { get { return _talentSkills; } }
        public Location TokenLocation { get; private set; }
        public bool IsOnePlayer { get { return CardSide == 1; } }
        public bool IsTwoPlayer { get { return CardSide == 2; } }
        /// <summary>
        /// Skipped by serialization and restored by Deserialize from the cache by Identifier.
        /// </summary>
        [NonSerialized]
        private HeroCardDefinition _heroCardDefinition;
        public HeroCardDefinition HeroCardDefinition { get { return _heroCardDefinition; } }
        public override BaseDefinition Definition { get { return _heroCardDefinition; } }
        public HeroCardSideDefinition HeroCardSideOnePlayer { get { return HeroCardDefinition.HeroCardSideOnePlayer; } }
        public HeroCardSideDefinition HeroCardSideTwoPlayers { get { return HeroCardDefinition.HeroCardSideTwoPlayers; } }
        public HeroCardSideDefinition HeroCardSideDefinition
        {
            get
            {
                if (IsOnePlayer) return HeroCardDefinition.HeroCardSideOnePlayer;
                else if (IsTwoPlayer) return HeroCardDefinition.HeroCardSideTwoPlayers;
                else return null;
            }
        }
        public Skill InnateSkill
        {
            get
            {
                if (IsOnePlayer) return InnateSkillOnePlayer;
                else if (IsTwoPlayer) return InnateSkillTwoPlayers;
                else return null;
            }
        }
        public Skill BasicSkill
        {
            get
            {
                if (BasicSkillCard != null)
                {
                    return BasicSkillCard.Skill;
                }
                else return null;
            }
        }
        public BasicSkillCard BasicSkillCard { get; private set; }
        /// <summary>
        /// A deferred query: each enumeration rereads SkillLocation, so skills from encounter cards
        /// added later appear without further bookkeeping.
        /// </summary>
        public IEnumerable<Skill> GainedSkills
        {
            get
            {   
                return  from ecc in SkillLocation.EncounterCards
                        where ecc.HasSkillReward
                        select ecc.Skill;
            }
        }
        /// <summary>
        /// A fresh list on every read, in the order innate, basic, talent, then gained skills.
        /// </summary>
        public IEnumerable<Skill> Skills
        {
            get
            {
                var returnList = new List<Skill>() { InnateSkill };
                if (BasicSkill != null)
                {
                    returnList.Add(BasicSkill);
                }
                if (TalentSkills != null)
                {
                    returnList.AddRange(TalentSkills);
                }
                returnList.AddRange(GainedSkills);
                return returnList;
            }
        }
        public IEnumerable<Talent> Talents { get; private set; }

        /// <summary>
        /// The definition is stored before the heroic feat and innate skills are built because they
        /// read HeroCardDefinition; CardSide starts at 1, so the one-player side is active until
        /// SetCardSide changes it.
        /// </summary>
        public HeroCard(HeroCardDefinition definition, BasicSkillCardDefinition basicSkillCardDefinition, IEnumerable<Talent> talents)
            : base(CardType.Hero, definition.Identifier, definition.Title)
        {
            _heroCardDefinition = definition;
            CardSide = 1;
            HeroicFeat = new HeroicFeat(HeroCardDefinition.HeroicFeatDefinition, this);
            InnateSkillOnePlayer = new Skill(HeroCardDefinition.HeroCardSideOnePlayer.InnateSkillDefinition, this, true, false, false);
            InnateSkillTwoPlayers = new Skill(HeroCardDefinition.HeroCardSideTwoPlayers.InnateSkillDefinition, this, true, false, false);
            CreateLocations();
            CreateBasicSkillCard(basicSkillCardDefinition);
            CreateTalentSkills(talents);
        }

        private void CreateLocations()
        {
            DicePool = new Location(LocationType.DicePool, this);
            ItemLocation = new Location(LocationType.Items, this);
            SkillLocation = new Location(LocationType.Skills, this);
            TokenLocation = new Location(LocationType.Tokens, this);
        }

        protected override void Deserialize()
        {
            _heroCardDefinition = DefinitionCache.GetHeroCardDefinition(Identifier);
            // The feat's definition is also non-persistent state, so it is restored from the
            // definition just fetched.
            HeroicFeat.SetDefinition(_heroCardDefinition.HeroicFeatDefinition);
        }

        private void CreateBasicSkillCard(BasicSkillCardDefinition definition)
        {
            if (definition != null)
            {
                BasicSkillCard = new BasicSkillCard(definition);
                // The basic skill card is given a back reference to this hero.
                BasicSkillCard.SetOwnerHeroCard(this);
            }
        }

        private void CreateTalentSkills(IEnumerable<Talent> talents)
        {
            Talents = talents;
            _talentSkills = new List<Skill>();
            if (talents != null)
            {
                foreach (Talent talent in talents)
                {
                    // A talent without a skill adds no skill but still gets this hero as its
                    // owner.
                    if (talent.HasSkill)
                    {
                        var skill = new Skill(talent.SkillDefinition, this, false, false, true);
                        _talentSkills.Add(skill);
                    }
                    talent.SetOwnerHeroCard(this);
                }
            }
        }

        /// <summary>
        /// Only 1 or 2 are accepted; any other value, such as 3, is logged and CardSide keeps its
        /// previous value.
        /// </summary>
        public void SetCardSide(int numberOfPlayers)
        {
            if (numberOfPlayers == 1 || numberOfPlayers == 2)
            {
                CardSide = numberOfPlayers;
            }
            else
            {
                Log.Error("Invalid number of players (" + numberOfPlayers + ") when setting the CardSide for " + Title + ".");
            }
        }

        /// <summary>
        /// Adds the signed delta: positive values add wounds, negative values remove them, with no
        /// range check here.
        /// </summary>
        public void AdjustWounds(int adjustment)
        {
            Wounds += adjustment;
        }

        public void SetBonusHealth(int bonusHealth)
        {
            BonusHealth = bonusHealth;
        }

        /// <summary>
        /// Matches by reference identity and swaps only the innate skills; an oldSkill that is
        /// neither innate skill leaves the hero unchanged.
        /// </summary>
        public void ReplaceSkill(Skill oldSkill, Skill newSkill)
        {
            if (object.ReferenceEquals(oldSkill, InnateSkillOnePlayer))
            {
                InnateSkillOnePlayer = newSkill;
            }
            else if(object.ReferenceEquals(oldSkill, InnateSkillTwoPlayers))
            {
                InnateSkillTwoPlayers = newSkill;
            }
        }
    }
}

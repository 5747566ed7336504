/*
 * Wraps a Skill model and creates an EffectController for the skill's effect; its text, usability
 * and limit checks pass through to that controller. Cost and encounter-type details come from the
 * model. SetSkill can swap the underlying skill: each swap builds a new effect controller and
 * payment location and remembers the old skill, so IsOrWasBaseModel still matches it. UseSkill
 * hands the child flow info of a matching skill-use flow to the effect controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class SkillController : BaseController, IEffectControllerContainer, ILimitEncounterTypes
    {
        /// <summary>
        /// Skills this controller wrapped before, added each time SetSkill switches to a different
        /// skill. Switching back and forth can add the same skill more than once.
        /// </summary>
        private readonly List<Skill> _previousSkills;

        private Skill Skill { get; set; }

        public override BaseModel BaseModel
        {
            get
            {
                return Skill;
            }
        }

        /// <summary>
        /// The text properties come from the effect controller, that is, from the skill's effect.
        /// </summary>
        public string Identifier => this.EffectController.Identifier;

        public string Title => this.EffectController.Title;

        public string Body => this.EffectController.Body;

        public string ShortBody => this.EffectController.ShortBody;

        public EffectController EffectController { get; private set; }

        public DieType? CostDieType => Skill.CostDieType;

        public int? CostAmount => Skill.CostAmount;

        public IEnumerable<EncounterType> EncounterTypes => Skill.EncounterTypes;

        public bool IsUsableInCombat => EncounterTypes.Contains(EncounterType.Combat);

        public bool IsUsableInPeril => EncounterTypes.Contains(EncounterType.Peril);

        /// <summary>
        /// A NotBoss type rules the skill out. Otherwise it needs combat use, passivity or the
        /// boss-only flag.
        /// </summary>
        public bool IsUsableInBossFight => !EncounterTypes.Contains(EncounterType.NotBoss) && (IsUsableInCombat || IsPassive || IsUsableInBossFightOnly);

        public bool IsUsableInBossFightOnly => this.Skill.IsUsableInBossFightOnly;

        public bool IsInnateSkill => Skill.IsInnateSkill;

        public bool IsBasicSkill => Skill.IsBasicSkill;

        public bool IsTalentSkill => Skill.IsTalentSkill;

        public CardController OwnerCardController => this.FindCardController(Skill.OwnerCard);

        /// <summary>
        /// Checks in order: a hero owner card, then a basic-skill card's hero, then the hero of the
        /// card's location. It is null when the owner card has none of these.
        /// </summary>
        public HeroCardController OwnerHeroCardController
        {
            get
            {
                if (this.OwnerCardController != null)
                {
                    if (this.OwnerCardController.IsHero)
                    {
                        return OwnerCardController.ToHero();
                    }
                    else if (this.OwnerCardController.IsBasicSkill)
                    {
                        return ((BasicSkillCardController)OwnerCardController).OwnerHeroCardController;
                    }
                    else if (this.OwnerCardController.OwnerLocationController != null)
                    {
                        return this.OwnerCardController.OwnerLocationController.OwnerHeroCardController;
                    }
                }
                return null;
            }
        }

        public LocationController PaymentLocation { get; private set; }

        /// <summary>
        /// False for free skills, since a missing cost die type never matches.
        /// </summary>
        public bool IsCostStrength => CostDieType.HasValueWhere(d => d == DieType.Strength);

        public bool IsCostAgility => CostDieType.HasValueWhere(d => d == DieType.Agility);

        public bool IsCostMagic => CostDieType.HasValueWhere(d => d == DieType.Magic);

        /// <summary>
        /// Free depends only on whether there is a cost die type, not on CostAmount.
        /// </summary>
        public bool IsFree => !CostDieType.HasValue;

        public bool IsPassive => this.Skill.IsPassive;

        public bool HasDynamicBoxValue => this.Skill.HasDynamicBoxValue;

        public UseSkillAction SourceUseSkillAction { get; private set; }

        public int? MaximumDieValuePayment => this.Skill.MaximumDieValuePayment;

        public virtual bool IsEffectLimitedByTurnOrRound => true;

        public virtual bool IsEffectLimitedByFloor => this.EffectController.IsEffectLimitedByFloor;

        public SkillController(GameController gameController, Skill skill) : base(gameController)
        {
            this._previousSkills = new List<Model.Skill>();
            SetSkill(skill);
        }

        /// <summary>
        /// This is called to see if a card can be activated or playes in the current context.
        /// </summary>
        public virtual bool CanBeActivatedNow()
        {
            return this.EffectController.CanBeActivatedNow();
        }

        /// <summary>
        /// If an effect can be disabled, return false if it is disabled in the current context.
        /// </summary>
        /// <returns>True if not cancelled.</returns>
        public virtual bool CanBeEnabledNow()
        {
            return this.CanEffectControllerBeEnabledNow(this.EffectController);
        }

        public bool IsSkill(Skill skill)
        {
            return this.Skill == skill;
        }

        public override string ToString()
        {
            return string.Format("[SkillController: Identifier={0}, Title={1}, Body=\"{2}\", EffectController={3}, CostDieType={4}, CostAmount={5}, EncounterTypes=[{6}]]", this.Identifier, this.Title, this.Body, this.EffectController, this.CostDieType, this.CostAmount, EncounterTypes.ToCommaList(includeAnd: false));
        }

        public string ToFriendlyString()
        {
            // Drops [b] tags and opening braces and turns each closing brace into a space. For
            // example, "[b]Dodge[/b]: gain {1}" becomes "Dodge: gain 1 ".
            return this.Body.Replace("[b]", "").Replace("[/b]", "").Replace("{", "").Replace("}", " ");
        }

        public bool IsEffectLimitedByPeril()
        {
            return this.EffectController.IsEffectLimitedByPeril();
        }

        public void SetSourceUseSkillAction(UseSkillAction action)
        {
            this.SourceUseSkillAction = action;
        }

        public void UseSkill(FlowInfo flowInfo)
        {
            // Acts only on a skill-use flow aimed at this skill that carries child flow info; any
            // other flow is ignored.
            if (flowInfo.IsUseSkill && this.IsSkill(flowInfo.Skill) && flowInfo.ChildFlowInfo != null)
            {
                DoEffect(this.EffectController, flowInfo.ChildFlowInfo);
            }
        }

        /// <summary>
        /// Called again with the same skill, this still rebuilds the effect controller and payment
        /// location but adds nothing to the history.
        /// </summary>
        public void SetSkill(Skill skill)
        {
            if (this.Skill != null && this.Skill != skill)
            {
                this._previousSkills.Add(this.Skill);
            }
            this.Skill = skill;
            this.EffectController = this.CreateEffectController(this.Skill.Effect);
            this.PaymentLocation = new LocationController(this.GameController, skill.PaymentLocation);
        }

        /// <summary>
        /// Matches the current skill first, then any earlier skill, so references to a replaced
        /// skill still find this controller.
        /// </summary>
        public override bool IsOrWasBaseModel(BaseModel baseModel)
        {
            var result = this.IsBaseModel(baseModel);

            if (!result && baseModel is Skill)
            {
                result |= this._previousSkills.Contains((Skill)baseModel);
            }
            return result;
        }
    }
}

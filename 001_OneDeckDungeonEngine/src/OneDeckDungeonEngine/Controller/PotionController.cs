/*
 * Controls a potion card. Its identifier and texts come from an effect controller built from the
 * potion's effect, while its usability is decided by the potion's list of encounter types. Using a
 * potion walks the effect chain to the first non-passive effect, makes the using hero its
 * beneficiary for the duration of the triggering action, and runs it. The FlowInfo overload
 * instead resumes the root effect with a child flow when the flow names this potion. The source
 * use-potion action is stored separately through SetSourceUsePotionAction.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class PotionController : BaseController, ILimitEncounterTypes
    {
        private Potion Potion { get; set; }

        public override BaseModel BaseModel
        {
            get
            {
                return Potion;
            }
        }

        public EffectController EffectController { get; private set; }

        /// <summary>
        /// Identifier, Body and ShortBody come from the effect controller rather than the potion
        /// model, so they rely on the effect built in the constructor.
        /// </summary>
        public string Identifier
        {
            get
            {
                return EffectController.Identifier;
            }
        }

        public string Title
        {
            get
            {
                return Potion.Title;
            }
        }

        public string Body
        {
            get
            {
                return EffectController.Body;
            }
        }

        public string ShortBody
        {
            get
            {
                return EffectController.ShortBody;
            }
        }

        public IEnumerable<EncounterType> EncounterTypes
        {
            get
            {
                return Potion.EncounterTypes;
            }
        }

        public bool IsUsableInCombat
        {
            get
            {
                return EncounterTypes.Contains(EncounterType.Combat);
            }
        }

        public bool IsUsableInPeril
        {
            get
            {
                return EncounterTypes.Contains(EncounterType.Peril);
            }
        }

        /// <summary>
        /// An empty type list allows boss fights. Otherwise the list must lack NotBoss and include
        /// Combat, since the boss-only check is always false. For example, {Combat} gives true,
        /// {Combat, NotBoss} gives false and {Peril} gives false.
        /// </summary>
        public bool IsUsableInBossFight
        {
            get
            {
                return (EncounterTypes.Count() == 0 || !EncounterTypes.Contains(EncounterType.NotBoss) && (IsUsableInCombat || IsUsableInBossFightOnly));
            }
        }

        public bool IsUsableInBossFightOnly
        {
            get
            {
                return false;
            }
        }

        public bool IsPersistent
        {
            get
            {
                return Potion.IsPersistent;
            }
        }

        public int? MaximumUsesPerTurn
        {
            get
            {
                return Potion.MaximumUsesPerTurn;
            }
        }

        public bool RequiresBeneficiaryHero
        {
            get
            {
                return EffectController.RequiresBeneficiaryHero;
            }
        }

        public UsePotionAction SourceUsePotionAction { get; private set; }

        public HeroCardController AutomaticBeneficiaryHero
        {
            get
            {
                return EffectController.AutomaticBeneficiaryHero;
            }
        }

        public PotionController(GameController gameController, Potion potion) : base(gameController)
        {
            this.Potion = potion;

            EffectController = CreateEffectController(potion.Effect);
        }

        #region Actions and Triggers

        public bool CanBeActivatedNow()
        {
            return EffectController.CanBeActivatedNow();
        }

        public bool CanBeEnabledNow()
        {
            return CanEffectControllerBeEnabledNow(EffectController);
        }

        /// <summary>
        /// Starts at the root effect and follows ChildEffectController past passive effects. The
        /// first non-passive effect is applied, and if the chain ends with only passive effects,
        /// nothing happens.
        /// </summary>
        public void UsePotion(UsePotionAction sourceUsePotionAction, HeroCardController heroUsingPotion)
        {
            bool found = false;
            EffectController nextEffectController = EffectController;
            while (!found)
            {
                if (!nextEffectController.IsPassive)
                {
                    //use the potion on the hero
                    found = true;
                    // The beneficiary is set before DoEffect so that the effect acts on the hero
                    // using the potion.
                    nextEffectController.SetBeneficiaryHero(heroUsingPotion);

                    //whenever this action that this will be triggered on ends, remove the beneficiary
                    sourceUsePotionAction.AddResponse(delegate (GameAction ga)
                    {
                        nextEffectController.SetBeneficiaryHero(null);
                    });

                    // Runs with this controller's own FlowInfo; the FlowInfo overload below is the
                    // path that passes a child flow instead.
                    DoEffect(nextEffectController, FlowInfo);
                }
                else if (nextEffectController.ChildEffectController != null)
                {
                    nextEffectController = nextEffectController.ChildEffectController;
                }
                else
                {
                    found = true;
                }
            }
        }

        /// <summary>
        /// Acts only when the flow is a use-potion flow naming this exact potion and carries a
        /// child flow. In that case the root effect, not the first non-passive one, is run with
        /// that child flow.
        /// </summary>
        public virtual void UsePotion(FlowInfo flowInfo)
        {
            if (flowInfo.IsUsePotion && IsPotion(flowInfo.Potion))
            {
                if (flowInfo.ChildFlowInfo != null)
                {
                    DoEffect(EffectController, flowInfo.ChildFlowInfo);
                }
            }
        }

        #endregion Actions and Triggers

        public override string ToString()
        {
            return string.Format("[PotionController: Potion={0}]", Potion);
        }

        #region Helper Methods

        /// <summary>
        /// Compares with ==, so it matches the potion model this controller was built from.
        /// </summary>
        public bool IsPotion(Potion potion)
        {
            return this.Potion == potion;
        }

        /// <summary>
        /// Returns if effect is limited by a peril (we are in a peril and the effect does not list peril, or we are not in a peril
        /// and the effect specifically asks for just a peril).
        /// </summary>
        /// <returns>True is effect is limited by a peril, false otherwise.</returns>
        public bool IsEffectLimitedByPeril()
        {
            return this.EffectController.IsEffectLimitedByPeril();
        }

        public void SetSourceUsePotionAction(UsePotionAction action)
        {
            SourceUsePotionAction = action;
        }

        #endregion Helper Methods
    }
}

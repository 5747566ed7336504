/*
 * Gives every engine controller a shared base that holds the GameController and forwards queries,
 * game actions and player-choice activations to it, passing itself in as the first argument of
 * most calls. Subclasses supply the BaseModel they control, and the property helpers keep
 * per-controller data in that model's string-keyed store. Cards, challenge boxes and dice are
 * saved there as integer identifiers and resolved back through GameController lookups. Helpers
 * that need a player decision, such as gaining a die by discarding one, create an activation with
 * a callback, so the work after the choice runs inside that callback and not when the helper
 * returns; GainDice chains its combos one at a time through these callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	/// <summary>
	/// A subclass must implement BaseModel and pass the GameController to the constructor. Every
	/// convenience property below reads through GameController on each access, so it reflects the
	/// game state at the moment of the call rather than a value captured at construction.
	/// </summary>
	public abstract class BaseController
	{
        // properties we might want to use in code and in card scripts but without having model hold references to the controller
        public const string LookupCardByInstanceIdentifier = "LookupCardByInstanceIdentifier";
        /// <summary>
        /// Prefix joined to a caller's key by SetPropertyChallengeBoxController and
        /// GetPropertyActiveChallengeBoxController, so a stored box never shares a key with a plain
        /// integer property or a stored card that uses the same caller key.
        /// </summary>
        public const string LookupChallengeBoxByInstanceIdentifier = "LookupChallengeBoxByInstanceIdentifier";
        /// <summary>
        /// Prefix for stored dice. Unlike cards and boxes, dice are saved and looked up by
        /// Die.Index, not by an instance identifier.
        /// </summary>
        public const string LookupDieByIndexIdentifier = "LookupDieByIndexIdentifier";


        /// <summary>
        /// Set once by the constructor and never reassigned in this class. Almost every member
        /// dereferences it, so a null GameController fails on first use rather than at
        /// construction.
        /// </summary>
        public GameController GameController { get; private set; }

		/// <summary>
		/// IsBaseModel compares against this model, and every property get/set helper reads and
		/// writes its store, so a subclass must return a non-null model before those helpers run.
		/// </summary>
		public abstract BaseModel BaseModel { get; }

		/// <summary>
		/// Only subclasses can assign it; nothing in this class sets it.
		/// </summary>
		public FlowInfo FlowInfo { get; protected set; }

        // common Properties so we don't need to type out the game controller

		protected bool IsStairsCardVisible { get { return GameController.IsStairsCardVisible; } }

        // locations
		protected LocationController Deck { get { return GameController.Deck; } }
		protected LocationController Discard { get { return GameController.Discard; } }
		protected LocationController DoorArea { get { return GameController.DoorArea; } }
		protected LocationController GeneralSupply { get { return GameController.GeneralSupply; } }
		protected LocationController OutOfGame { get { return GameController.OutOfGame; } }


        // hero card controllers
        protected HeroCardController OnePlayerHero { get { return GameController.OnePlayerHero; } }
        protected HeroCardController TwoPlayerHero { get { return GameController.TwoPlayerHero; } }
        protected IEnumerable<HeroCardController> HeroCardControllers { get { return GameController.HeroCardControllers; } }
        /// <summary>
        /// Recomputed on every access; each element is the same hero controller, taken as a
        /// CardController with an as-cast.
        /// </summary>
        protected IEnumerable<CardController> HeroCardControllersAsCardControllers { get { return HeroCardControllers.Select(hcc => hcc as CardController); } }
        protected int NumberOfHeroes { get { return GameController.NumberOfHeroes; } }



        // level controller
        protected LevelController CurrentLevelController { get { return GameController.CurrentLevelController; } }


        // challenges and related
        protected ChallengeController CurrentChallengeController { get { return GameController.CurrentChallengeController; } }
        protected EncounterCardController CurrentEncounterCardController { get { return GameController.CurrentEncounterCardController; } }
        protected PerilController CurrentPerilController { get { return GameController.CurrentPerilController; } }
        /// <summary>
        /// Nullable. GainDie treats null as no peril option type to restrict gained dice against.
        /// </summary>
        protected DieType? CurrentPerilOptionDieType { get { return GameController.CurrentPerilOptionDieType; } }
        protected PerilOptionController CurrentPerilOptionController { get { return GameController.CurrentPerilOptionController; } }
        protected IEnumerable<Die> DiceInChallengeBoxes { get { return GameController.DiceInChallengeBoxes; } }
        protected IEnumerable<Die> DiceInDicePools { get { return GameController.DiceInDicePools; } }
        protected IEnumerable<Die> DiceInGame { get { return GameController.DiceInGame; } }
        protected IEnumerable<Die> DiceInSkillPayment { get { return GameController.DiceInSkillPayment; } }
        protected IEnumerable<ChallengeBoxController> ActiveChallengeBoxesForCurrentChallenge { get { return GameController.ActiveChallengeBoxesForCurrentChallenge; } }


        // experience and approaching levels
        protected int CurrentExperiencePoints { get { return GameController.CurrentExperiencePoints; } }

        // stairs card
        protected StairsCardController StairsCardController { get { return GameController.StairsCardController; } }

        // dungoen card
        protected int CurrentDungeonFloorNumber { get { return GameController.DungeonCardController.CurrentFloorNumber; } } // this will be a NullReferenceException if there isn't a game being played
        /// <summary>
        /// Unlike CurrentDungeonFloorNumber above, this returns the dungeon card controller itself
        /// without dereferencing it, so it does not throw when no game is running.
        /// </summary>
        protected DungeonCardController DungeonCardController { get { return GameController.DungeonCardController; } }

        // potion tokens
        protected int NumberOfPotionTokens { get { return GameController.NumberOfPotionTokens; } }

        // stairs tokens
        protected int NumberOfStairsTokens { get { return GameController.NumberOfStairsTokens; } }

        // journal
        protected Journal Journal { get { return GameController.Journal; } }


        // door area
        protected int NumberOfOpenDoorsInDoorArea { get { return GameController.NumberOfOpenDoorsInDoorArea; } }
        protected int NumberOfDoorsInDoorArea { get { return GameController.NumberOfDoorsInDoorArea; } }


        // poison tokens
        protected int NumberOfPoisonTokensOnHeroCardControllers { get { return HeroCardControllers.Sum(hcc => hcc.TokenLocation.PoisonTokens); } }


        // miscellaneous mode flags
        protected bool IsForestOfShadowsMode { get { return GameController.IsForestOfShadowsMode; } }


        /// <summary>
        /// Only stores the shared GameController; nothing else is set up here.
        /// </summary>
        public BaseController(GameController gameController)
		{
			this.GameController = gameController;
		}

		// a convenience method for other ActionControllers to check
		public bool IsEffectController { get { return this is EffectController; } }

		// a convenience method for other ActionControllers to check
		public bool IsAction { get { return this is GameAction; } }

		// convenience method
		protected Die PoisonDie { get { return GameController.PoisonDie; } }

		/// <summary>
		/// Gives the same result as an as-cast: the controller itself when it is an
		/// EffectController, otherwise null, so callers must check for null.
		/// </summary>
		public EffectController ToEffect()
		{
			if (this is EffectController) {
				return (EffectController)this;
			}
			return null;
		}

		/// <summary>
		/// Uses == on BaseModel, which is reference equality unless the BaseModel type overloads
		/// that operator.
		/// </summary>
		public bool IsBaseModel(BaseModel baseModel)
		{
			return BaseModel == baseModel;
		}

		// this one is created so that objects can override an IsOrWasBaseModel method
		// that checks whether whatever that model was later gained a new controller 
		public virtual bool IsOrWasBaseModel(BaseModel baseModel)
		{
			// Callers that must also recognise a model this controller used to stand for should
			// call this rather than IsBaseModel, since only this one is virtual.
			return IsBaseModel(baseModel);
		}


        // model inspection
        protected List<ChallengeBoxController> CreateChallengeBoxControllers(IEnumerable<ChallengeBox> modelBoxes)
        {
            // Builds one new ChallengeBoxController per model box, in input order. Each call makes
            // fresh controllers, so calling it twice on the same boxes gives distinct controller
            // objects; empty input gives an empty list.
            List<ChallengeBoxController> controllers = new List<ChallengeBoxController>();

            foreach(ChallengeBox box in modelBoxes) {
                ChallengeBoxController boxController = new ChallengeBoxController(GameController, box);
                controllers.Add(boxController);
            }

            return controllers;
        }
		/// <summary>
		/// Leaves the choice of concrete EffectController subclass to EffectControllerFactory.
		/// </summary>
		protected EffectController CreateEffectController(Effect effect)
		{
			return EffectControllerFactory.CreateInstance(GameController, effect);
		}

        /// <summary>
        /// Each call creates a new SkillController around the skill.
        /// </summary>
        protected SkillController CreateSkillController(Skill skill)
        {
            return new SkillController(GameController, skill);
        }

		/// <summary>
		/// Collects mySource and the controllers behind it, with mySource first; a null source
		/// gives an empty list. Entries are appended in discovery order and duplicates are not
		/// removed.
		/// </summary>
		protected IEnumerable<BaseController> FindSourcesRecursive(BaseController mySource)
		{
			List<BaseController> sources = new List<BaseController>();
			if (mySource != null) {
				sources.Add(mySource);

				// Actions and activations supply their own recursive source lists, which are
				// appended after mySource.
				if (mySource is GameAction) {
					GameAction sourceAction = mySource as GameAction;
					sources.AddRange(sourceAction.GetSourcesRecursive());
				} else if (mySource is Activation) {
					Activation activation = mySource as Activation;
					sources.AddRange(activation.GetSourcesRecursive());
				} else if (mySource is EffectController) {
					EffectController effect = mySource as EffectController;
					if (effect.OwnerController != null) {
						sources.Add(effect.OwnerController);
						if (effect.OwnerController is SkillController) {
							SkillController skillController = effect.OwnerController as SkillController;
							if (skillController.SourceUseSkillAction != null) {
								sources.Add(skillController.SourceUseSkillAction);
								UseSkillAction action = skillController.SourceUseSkillAction;
								sources.AddRange(action.GetSourcesRecursive());
							}
						} else if (effect.OwnerController is PotionController) {
							PotionController potionController = effect.OwnerController as PotionController;
							if (potionController.SourceUsePotionAction != null) {
								sources.Add(potionController.SourceUsePotionAction);
							}
						}
					}
				}
			}
			return sources;
		}

		#region Find functions

        protected HeroCardController FindPartner(HeroCardController heroCardController)
        {
            return GameController.FindPartner(heroCardController);
        }
		protected BaseController FindBaseController(BaseModel model)
		{
			return GameController.FindBaseController(model);
		}

		protected PotionController FindPotionController(Potion potion)
		{
			return GameController.FindPotionController(potion);
		}

		protected HeroicFeatController FindHeroicFeatController(HeroicFeat feat)
		{
			return GameController.FindHeroicFeatController(feat);
		}
        protected IEnumerable<HeroicFeatController> FindHeroicFeatControllers(Func<HeroicFeatController, bool> criteria)
        {
            return GameController.FindHeroicFeatControllers(criteria);
        }
		protected StateController FindStateController(StateType stateType)
		{
			return GameController.FindStateController(stateType);
		}

		protected StateController FindStateController(State state)
		{
			return GameController.FindStateController(state);
		}

		protected CardController FindCardController(Card card)
		{
			return GameController.FindCardController(card);
		}

		protected CardController FindCardController(Func<CardController, bool> cardCriteria)
		{
            return GameController.FindCardController(cardCriteria);
		}

        protected CardController FindCardController(string identifer)
		{
            return GameController.FindCardController(identifer);
        }
		/// <summary>
		/// Null when no card matches the identifier or the match is not an encounter card; the cast
		/// runs only after IsEncounter confirms it.
		/// </summary>
		protected EncounterCardController FindEncounterCardController(string identifier)
		{
            CardController card = FindCardController(identifier);
            if(card != null && card.IsEncounter) {
                return (EncounterCardController)card;
            }
            return null;
		}

		protected LocationController FindLocationController(Location location)
		{
			return GameController.FindLocationController(location);
		}

		protected IEnumerable<CardController> FindCardControllers(Func<CardController, bool> cardCriteria)
		{
			return GameController.FindCardControllers(cardCriteria);
		}

		protected IEnumerable<Die> FindDice(Func<Die, bool> dieCriteria)
		{
			return GameController.FindDice(dieCriteria);
		}
        // finds a die of the given type in general supply,
        // but if there isn't one of that type, then it lets the user discard to find one
        protected void FindDieInGeneralSupplyAllowDiscardIfNotFound(DieType dieType, Action<Die> actionWithDie) 
        {
            // search for a die of that type in general supply
            Die inGeneralSupply = FindDiceInGeneralSupply(d => d.DieType == dieType)
                .FirstOrDefault();

            // No die of that type in the supply, so the player may discard one matching die
            // instead. DiscardDice moves the chosen die into the general supply, and that same die
            // is what actionWithDie receives. With no matching discardable dice,
            // DiscardDiceThenDoAction creates nothing and actionWithDie is not invoked on this
            // path.
            if (inGeneralSupply == null) {
                // since there isn't one there, look to see if we can discard a die to get one
                IEnumerable<Die> discardableDice = FindDiscardableDice(d => d.DieType == dieType);

                // discard up to a maximum of 1 of them to get the corresponding die from general supply
                DiscardDiceThenDoAction(discardableDice, (discardedDice) =>
                   {
                       // The minimum is zero, so the player may choose nothing; FirstOrDefault
                       // then yields null and actionWithDie is called with null.
                       actionWithDie.Invoke(discardedDice.FirstOrDefault());
                   }
                   , 0, 1
                );

            } else {
                // since there is one of that type in general supply, go ahead and run the Action<Die> (actionWithDie) passed into the method
                actionWithDie.Invoke(inGeneralSupply);
            }
        }
        protected IEnumerable<Die> FindDiscardableDice(Func<Die, bool> criteria)
        {
            return GameController.FindDiscardableDice(criteria);
        }
        protected IEnumerable<Die> FindAvailableDice(Func<Die, bool> criteria)
		{
			return GameController.FindAvailableDice(criteria);
		}

		/// <summary>
		/// hero must be non-null; only that hero's DicePool is searched.
		/// </summary>
		protected IEnumerable<Die> FindDiceInDicePool(HeroCardController hero, Func<Die, bool> dieCriteria)
        {
			return hero.DicePool.FindDiceAtLocation(dieCriteria);
		}

		protected IEnumerable<Die> FindDiceInGeneralSupply(Func<Die, bool> dieCriteria)
		{
			return GeneralSupply.FindDiceAtLocation(dieCriteria);
		}

		protected IEnumerable<HeroCardController> FindHeroCardControllers(Func<HeroCardController, bool> heroCriteria)
		{
			return GameController.FindHeroCardController(heroCriteria);
		}
        /// <summary>
        /// First hero controller whose card matches, or null. DiscardDiceThenDoAction relies on
        /// that null to drop dice whose owner has no hero controller from its decision makers.
        /// </summary>
        protected HeroCardController FindHeroCardController(HeroCard heroCard)
        {
            return GameController.FindHeroCardControllers(hcc => hcc.IsCard(heroCard)).FirstOrDefault();
        }

		protected LevelController FindLevelController(Level level)
		{
			return GameController.FindLevelController(level);
		}

		/// <summary>
		/// Searches the current challenge only by default; pass false to search boxes of any
		/// challenge, as GetPropertyActiveChallengeBoxController does.
		/// </summary>
		protected IEnumerable<ChallengeBoxController> FindActiveChallengeBoxes(Func<ChallengeBoxController, bool> boxCriteria, bool forCurrentChallengeOnly = true)
		{
			return GameController.FindActiveChallengeBoxControllers(boxCriteria, forCurrentChallengeOnly);
		}

		protected ChallengeController FindChallengeController(Challenge challenge)
		{
			return GameController.FindChallengeController(challenge);
		}

        /// <summary>
        /// Always limited to the current challenge.
        /// </summary>
        protected ChallengeBoxController FindActiveChallengeBoxController(ChallengeBox box)
        {
			return GameController.FindActiveChallengeBoxController(box, true);
		}

		protected ChallengeBoxController FindActiveChallengeBoxController(Func<ChallengeBoxController, bool> criteria, bool currentChallengeOnly)
		{
			return GameController.FindActiveChallengeBoxController(criteria, currentChallengeOnly);
		}

		protected IEnumerable<Activation> FindActivations(Func<Activation, bool> activationCriteria = null)
		{
			return GameController.FindActivations(activationCriteria);
		}

        protected IEnumerable<T> FindActivations<T>(Func<T, bool> activationCriteria = null) where T : Activation
        {
            return GameController.FindActivations<T>(activationCriteria);
        }

        protected SkillController FindSkillController(Skill skill)
        {
			return GameController.FindSkillController(skill);
		}


		#endregion find functions


		#region "public" actions, i.e. things that model things for controller

        protected void ReplaceSkill(SkillController skillController, Skill newSkill)
        {
			GameController.ReplaceSkill(this, skillController, newSkill);
        }

		protected void AdjustChallengeBoxValue(ChallengeBoxController box, int? valueBeforeAdjustment, int adjustment)
		{
			GameController.AdjustChallengeBoxValue(this, box, valueBeforeAdjustment, adjustment);
		}

		/// <summary>
		/// Wraps the single die with ToEnumerable so exiling one die goes through the same
		/// GameController call as exiling many.
		/// </summary>
		protected void ExileDie(Die dieToExile)
        {
			ExileDice(dieToExile.ToEnumerable());

        }

		protected void ExileDice(IEnumerable<Die> diceToExile)
		{
			GameController.ExileDice(this, diceToExile);
		}

        protected void GameOver(EndingResult endingResult)
        {
			GameController.GameOver(this, endingResult);
			
        }

		protected void SwapDiceValues(Die die1, Die die2)
		{
			GameController.SwapDiceValues(this, die1, die2);
		}

		// spend a certain amount of time
		protected IEnumerable<GameAction> SpendTime(int amountOfTime, SpendTimeReason reason, Action response = null)
        {
			return GameController.SpendTime(this, amountOfTime, reason, response);
		}

        protected void AllowPartyToDescendIfStairsCardVisible()
        {
			// Passes null as the final argument, so no response is attached.
			GameController.AllowPartyToDescendIfStairsCardVisible(this, null);
        }

        protected void MoveCard(CardController card, LocationController destination)
        {
			// Passes null as the final argument, as above.
			GameController.MoveCard(this, card, destination, null);
        }

		// moves one to many cards
		protected void MoveCards(IEnumerable<CardController> cards, LocationController destination)
		{
			GameController.MoveCards(this, cards, destination);
		}

		protected void SetActivationsEnabled(IEnumerable<Activation> activations, bool setEnabled, bool isSilent)
        {
			GameController.SetActivationsEnabled(this, activations, setEnabled, isSilent);
        }

        // sets a field on the die so that is required to be used to cover the armor box in the player aid
        protected void SetDieMustCoverArmorBox(Die die, bool mustCoverArmorBox)
        {
			GameController.SetDieMustCoverArmorBox(this, die, mustCoverArmorBox);
        }

        // sets a field on the die so that is required to be used in a skill payment
        protected void SetDieMustSpendOnSkill(Die die, bool MustSpendOnSkill)
        {
			GameController.SetDieMustSpendOnSkill(this, die, MustSpendOnSkill);
        }

        protected void Explore()
        {
			GameController.Explore(this);
        }

        // returns the door added
        protected EncounterCardController AddDoorToDoorArea()
        {
            return GameController.AddDoorToDoorArea(this);
        }

        // sets the next state and returns it from the model, not the controller
        protected State SetNextState(StateType stateType)
        {
            return GameController.SetNextState(stateType);
			
        }

        protected void OpenDoor(EncounterCardController encounterCard)
        {
			GameController.OpenDoor(this, encounterCard);
        }

        protected void EnterRoom(EncounterCardController encounterCard)
        {
			GameController.EnterRoom(this, encounterCard);
			
        }

        protected void Flee(EncounterCardController encounterCard)
        {
			GameController.Flee(this, encounterCard);
        }

        protected void GatherDice(HeroCardController hero, int numberOfBonusHeroicDiceToGain)
        {
            GameController.GatherDice(this, hero, numberOfBonusHeroicDiceToGain);
        }

        protected void MoveDie(Die dieToMove, LocationController destination, MoveDieReason reason, HeroCardController ownerHeroCard = null)
        {
            GameController.MoveDie(this, dieToMove, destination, reason, true, ownerHeroCard);
        }
		// notifyEffects is passed on to both the moving and the rolling of the dice
        protected IEnumerable<GameAction> MoveAndRollDice(IEnumerable<Die> dice, RollDiceReason reason, LocationController destination, HeroCardController decisionMaker, bool notifyEffects = true, Action response = null)
		{
			// Move actions are added right away. The roll action is added only when the roll
			// activation responds, so this list may still lack it when the method returns. The
			// move always uses MoveDieReason.Effect; the reason argument only goes to the roll
			// activation.
			var result = new List<GameAction>();

            // move dice
            MoveDice(dice, destination, MoveDieReason.Effect, notifyEffects)
                .ForEach(a => result.Add(a));

			// Runs when the roll activation is resolved, not during this call.
			Action<RollDiceActivation> rollDiceResponse = (a) =>
			{
                // roll
				result.Add(a.RollDiceAction);
				// When this controller is an effect whose child is a DiscardDiceEffectController,
				// the child is given the RollDiceAction before response runs, so it already holds
				// that action when the caller's response executes.
				if (this is EffectController)
				{
					var effectController = this as EffectController;
					if (effectController.ChildEffectController != null)
					{
						if (effectController.ChildEffectController is DiscardDiceEffectController)
						{
							// inject the RollDiceAction into the response to the DiscardDiceEffectController
							(effectController.ChildEffectController as DiscardDiceEffectController).SetParentRollDiceAction(a.RollDiceAction);
						}
					}
				}

                // do the response
                if (response != null)
				{
					// response takes no arguments. By the time it runs, the returned list already
					// contains the RollDiceAction.
					response.Invoke();
				}

            };

            // Activate instead of immediately rolling
            ActivateRollDice(dice, reason, decisionMaker, rollDiceResponse, notifyEffects);

            // The same list instance the roll callback appends to later.
            return result;
		}

		/// <summary>
		/// Rolls the given dice with this controller as the source; the overload below hands a
		/// FlowInfo straight to GameController instead.
		/// </summary>
		protected RollDiceAction RollDice(IEnumerable<Die> dice, bool notifyEffects = true)
        {
			return GameController.RollDice(this, dice, notifyEffects);
		}
        protected RollDiceAction RollDice(FlowInfo info, bool notifyEffects = true)
        {
            return GameController.RollDice(info, notifyEffects);
        }

        protected IEnumerable<TakeDamageAction> TakeDamage(int amountOfDamage, TakeDamageReason reason, HeroCardController hero = null, Action<IEnumerable<TakeDamageAction>> response = null)
        {
			return GameController.TakeDamage(this, amountOfDamage, reason, hero, response);
		}

        // this is used to "announce" that the encounter is complete and all the consequences must be suffered
        protected void SufferConsequences()
		{
            GameController.SufferConsequences(this);
		}

        protected void TryToGainItem(EncounterCardController cardWithItem)
		{
			GameController.TryToGainItem(this, cardWithItem, null);
		}

        protected void TryToGainSkill(EncounterCardController cardWithSkill)
		{
            GameController.TryToGainSkill(this, cardWithSkill, null);
		}

		protected void GainExperiencePoints(EncounterCardController cardWithExperience, GainExperiencePointsReason reason, bool isReplacement)
		{
			GameController.GainExperiencePoints(this, cardWithExperience, reason, isReplacement, null);
		}

        protected void IdentifyPotion(EncounterCardController cardWithPotion)
        {
            GameController.IdentifyPotion(this, cardWithPotion);
        }

        protected void SetPerilOption(PerilController peril, int index)
        {
            GameController.SetPerilOption(this, peril, index);
        }

        protected IEnumerable<MoveDieAction> MoveDice(IEnumerable<Die> dice, LocationController location, MoveDieReason reason, bool notifyEffects = true)
        {
            return GameController.MoveDice(this, dice, location, reason, notifyEffects);
        }

		// this could be an Effect if needed, but it is used in enough cards to be its own method accessible by effects and scripts
        public void AdjustSufferConsequencesValues(SufferConsequencesAction suffer, int? woundsAdjustment, int? timeAdjustment, int? poisonAdjustment)
        {
			GameController.AdjustSufferConsequencesValues(this, suffer, woundsAdjustment, timeAdjustment, poisonAdjustment);
        }

		public void PlaceStairsTokens(int numberOfTokens)
        {
            GameController.PlaceStairsTokens(this, numberOfTokens);
        }

		// instant action
		// heroicFeatController (optional) sets a property on the heroic feat that the amount of the adjustment passed was drawn from the possibleTokens
		protected void AdjustPotionTokens(int adjustment, HeroicFeatController storeOnHeroicFeat = null)
		{
			GameController.AdjustPotionTokens(this, adjustment, storeOnHeroicFeat);
		}

		protected void MovePoisonTokens(LocationController fromLocation, LocationController toLocation, int adjustment, MovePoisonTokensReason reason, Action<IEnumerable<MovePoisonTokensAction>> response = null)
        {
			GameController.MovePoisonTokens(this, fromLocation, toLocation, adjustment, reason, response);
        }

        // moves poison tokens onto the heroCard from wherever they are currently
        protected void AdjustPoisonTokensOnHero(HeroCardController hero, int amount, MovePoisonTokensReason reason, Action<IEnumerable<MovePoisonTokensAction>> response = null)
		{
			GameController.AdjustPoisonTokensOnHero(this, hero, amount, reason, response);
		}

		protected void ConvertExperienceToPotion(int amountOfExperience, int numberOfPotions)
		{
			GameController.ConvertExperienceToPotion(this, amountOfExperience, numberOfPotions);
		}

        // initialRoll is how the die is rolled originally, if given
		protected void ResistPoison(int? initialRoll, bool autoSucceed = false)
        {
            GameController.ResistPoison(this, initialRoll,autoSucceed);
        }

		protected void LevelUp()
		{
			GameController.LevelUp(this);
		}

		// put the dice back into the dice pool
		protected void ResetDice(IEnumerable<Die> dice)
        {
            GameController.ResetDice(this, dice);
        }

		/// <summary>
		/// The caller gives response before orPoison, but the GameController call takes orPoison
		/// first; the arguments are reordered, not dropped.
		/// </summary>
		protected void HealDamage(HeroCardController hero, int amount, Action<GameAction> response, bool orPoison)
        {
            GameController.HealDamage(this, hero, amount, orPoison, response);
        }

        /// <summary>
        /// The boss overload takes no response and no poison option.
        /// </summary>
        protected void HealDamage(BossController boss, int amount)
        {
            GameController.HealDamage(this, boss, amount);
        }


		protected void UsePotion(PotionController potion, bool isAutomatic)
		{
			GameController.UsePotion(this, potion, isAutomatic);
		}

        protected void Descend() {
			GameController.Descend(this);
		}

        protected void ShuffleCards(LocationController locationToShuffle)
        {
			GameController.ShuffleCards(this, locationToShuffle);
        }

		protected void IncreaseDungeonFloor()
		{
			GameController.IncreaseDungeonFloor(this);
		}

       
        protected void LeaveRoom()
		{
			GameController.LeaveRoom(this);
		}

		protected void AdjustStairsTokens(int adjustment)
		{
			GameController.AdjustStairsTokens(this, adjustment);
		}


		protected void RevealDungeonBoss()
        {
            GameController.RevealDungeonBoss(this);
        }

		protected void StrikeBoss(int amountOfWounds)
        {
			GameController.StrikeBoss(this, amountOfWounds);
		}

		protected ConvertDiceToHeroicDieAction ConvertDiceToHeroicDie(IEnumerable<Die> diceToConvert, HeroCardController heroReceivingDie)
		{
			return GameController.ConvertDiceToHeroicDie(this, diceToConvert, heroReceivingDie);
		}

		protected void UseSkill(SkillController skill, IEnumerable<DieCombo> paymentDice, Action<GameAction> response = null)
		{
			GameController.UseSkill(this, skill, paymentDice, response);
		}

        protected void UseHeroicFeat(HeroicFeatController feat)
        {
            GameController.UseHeroicFeat(this, feat);
        }


        protected void PreventWounds(TakeDamageAction action, int numberOfWoundsToPrevent)
		{
			GameController.PreventWounds(this, action, numberOfWoundsToPrevent);
		}

		protected void PreventSpendingTime(SpendTimeAction action, int amountOfTimeToPrevent)
        {
			GameController.PreventSpendingTime(this, action, amountOfTimeToPrevent);
		}

		protected void SetDieValue(Die die, int? value)
        {
            GameController.SetDieValue(this, die, value);
        }

        protected void DoEffect(EffectController effect, FlowInfo flowInfo = null)
        {
			// Unlike most helpers here, DoEffect does not pass this controller; the effect and the
			// optional FlowInfo are the only inputs.
			GameController.DoEffect(effect, flowInfo);
        }

		protected void DoEffect(EffectController effect, int choiceIndex)
		{
			// Same as above, but the effect is driven with a chosen index instead of a FlowInfo.
			GameController.DoEffect(effect, choiceIndex);
		}

        // pass negative numbers to lower die values
		protected void AdjustDieValue(Die die, int adjustment)
		{
			GameController.AdjustDieValue(this, die, adjustment);
		}

		protected void SetChallengeBoxValue(ChallengeBoxController box, int? boxValue)
		{
			GameController.SetChallengeBoxValue(this, box, boxValue);
		}

		protected void SetChallengeBoxDieType(ChallengeBoxController box, DieType? dieType)
		{
			GameController.SetChallengeBoxDieType(this, box, dieType);
		}

		protected void SetChallengeBoxArmor(ChallengeBoxController box, bool isArmor)
		{
			GameController.SetChallengeBoxArmor(this, box, isArmor);
		}

		protected void ConvertItemToExperiencePoints(IEnumerable<EncounterCardController> items)
		{
			// Always passes false for the final flag.
			GameController.ConvertItemToExperiencePoints(this, items, false);
		}



		// games actions that are hardcoded there sometimes need to be done repeatedly
		// here are some of those wrapped up as an action controller method
		protected void ReturnAllEncounterDiceToGeneralSupply()
		{
			// Sweeps dice pools, then challenge boxes, then skill payment back to the general
			// supply. Each sweep is one MoveDice call with the ReturningToGeneralSupply reason and
			// effect notification on.
			ReturnAllDiceInDicePoolsToGeneralSupply();
			ReturnAllDiceInChallengeBoxesToGeneralSupply();
			ReturnAllDiceInSkillPaymentToGeneralSupply();
		}

		protected void ReturnAllDiceInDicePoolsToGeneralSupply()
		{
			MoveDice(DiceInDicePools, GeneralSupply, MoveDieReason.ReturningToGeneralSupply, true);
		}

		protected void ReturnAllDiceInChallengeBoxesToGeneralSupply()
		{
			MoveDice(DiceInChallengeBoxes, GeneralSupply, MoveDieReason.ReturningToGeneralSupply, true);
		}

		protected void ReturnAllDiceInSkillPaymentToGeneralSupply()
		{
			MoveDice(DiceInSkillPayment, GeneralSupply, MoveDieReason.ReturningToGeneralSupply, true);
		}

		protected void SetDieLocked(Die die, bool isMovable)
		{
			// The flag named isMovable is forwarded as the locked value; PlaceDieResponse passes
			// true to lock a die it has just placed.
			GameController.SetDieIsLocked(this, die, isMovable);
		}
        protected void SkipState(ChangeStateAction changeStateAction, StateController newToStateController)
        {
			GameController.SkipState(this, changeStateAction, newToStateController);
        }

		// uses discard dice activations when the die can't be taken from the general supply immediately
		protected Die GainDie(HeroCardController hero, DieCombo dieCombo, bool allowDiscardFirst = true, Action<Die> actionWithGainedDie = null)
		{
			// The combo must have a DieType, since .Value throws InvalidOperationException when it
			// is null. The same holds for DieValue below.
			DieType dieType = dieCombo.DieType.Value;
			bool mayGainCorrespondingDie = true;

            Die dieGained = null;

			// in perils, the dice in skill payment only come from the perilOption, so the DieType of all combos must match the selected peril option
			if (IsCurrentChallengePeril())
			{
				// Example: the chosen peril option has one die type and the combo asks for a
				// different, non-Heroic type. Nothing is gained, null is returned and
				// actionWithGainedDie is never called. Outside a peril, or with no option type
				// set, every combo is allowed.
				DieType? currentPerilOptionDieType = CurrentPerilOptionDieType;
				if (currentPerilOptionDieType != null)
				{
					if (dieType != DieType.Heroic && dieType != currentPerilOptionDieType)
					{
						mayGainCorrespondingDie = false;
					}
				}
			}


			if (mayGainCorrespondingDie)
			{
				// The cast throws when DieValue is null.
				int value = (int)dieCombo.DieValue;

				// if in GeneralSupply, we're done, otherwise let the user discard up to one matching die to get it
                dieGained = GeneralSupply.FindDieAtLocation(d => d.IsDieType(dieType));
                // Supply path: the die gets the combo's value, moves into the hero's pool, and
                // actionWithGainedDie runs once here. The callback is not passed into the
                // overload, so it is not called twice.
                if (dieGained != null)
                {
					GainDie(hero, dieGained, value);
                    if(actionWithGainedDie != null) {
                        actionWithGainedDie.Invoke(dieGained);
                    }
                }
				else
				{
					// The discard path matches dice with the combo's DoesMatchDieType, not the
					// IsDieType test used on the supply.
					IEnumerable<Die> discardableDice = FindDiscardableDice(d => dieCombo.DoesMatchDieType(d));

                    // With nothing to discard, the callback fires right away with null.
                    // DiscardDiceThenDoAction then sees zero dice and does nothing, so the
                    // callback still runs exactly once.
                    if (!discardableDice.Any() && actionWithGainedDie != null) {
                        actionWithGainedDie.Invoke(null);
                    }

                    DiscardDiceThenDoAction(discardableDice, discardedDice =>
                    {
                        // DiscardDice has already moved the discarded die into the general supply,
                        // so that die is the one gained. Choosing none passes null to the
                        // callback.
                        Die discardedDie = discardedDice.FirstOrDefault();
                        if (discardedDie != null) {
                            GainDie(hero, discardedDie, value, actionWithGainedDie);
                        } else if (actionWithGainedDie != null) {
                            actionWithGainedDie.Invoke(null);
                        }

                    }, minimumNumberOfDice: 0, maximumNumberOfDice: 1);

                }
			}
			// Only a die taken straight from the supply is returned. On the discard path this is
			// null even if a die is gained later; that die arrives only through
			// actionWithGainedDie.
			return dieGained;
		}

		/// <summary>
		/// Lets the player discard some of discardableDice and then calls response with the
		/// discarded dice.
		/// </summary>
		protected void DiscardDiceThenDoAction(IEnumerable<Die> discardableDice, Action<IEnumerable<Die>> response, int minimumNumberOfDice, int maximumNumberOfDice)
		{
            int numberOfDice = discardableDice.Count();

            // With no dice, or a maximum of zero or less, no activation is made and response is
            // never called.
            if (numberOfDice > 0 && maximumNumberOfDice > 0)
            {
				// The selection size is a Quantity of type Between with the given minimum and
				// maximum.
				Quantity quantity = new Quantity(NumberType.Between, minimumNumberOfDice, maximumNumberOfDice);
                // The decision makers are the distinct owners of the offered dice. Dice whose
                // owner has no hero controller are left out of this list but stay selectable.
                // Example: two dice owned by one hero give a single decision maker.
                var possibleDecisionMakers = discardableDice
                    .Select(d => FindHeroCardController(d.OwnerHeroCard))
                    .Where(hcc => hcc != null)
					.Distinct();
				Action<SelectDiceActivation> discardAfterSelectingDiceResponse = (activation) =>
				{
					// Copies the selection so exactly the same dice are discarded and then handed
					// to response.
					List<Die> selectedDice = activation.SelectedDice.ToList();
                    // Discarding comes first, so response sees the dice already in the general
                    // supply. GainDie and FindDieInGeneralSupplyAllowDiscardIfNotFound then gain
                    // that very die.
                    DiscardDice(selectedDice);
                    response.Invoke(selectedDice);
                };
				ActivateSelectDice(discardableDice, quantity, discardAfterSelectingDiceResponse, possibleDecisionMakers, SelectDiceReason.DiscardDice);
            }
        }

        // Gain an actual, physical, existing die to the die pool
        // dieToGain may be null, in which case nothing happens
        protected void GainDie(HeroCardController hero, Die dieToGain, int value, Action<Die> actionWithGainedDie = null)
        {
            // A null die makes this a no-op, and actionWithGainedDie is not called.
            if(dieToGain != null) {
				// The value is set before the die moves into hero.DicePool with
				// MoveDieReason.Effect.
				SetDieValue(dieToGain, value);
                MoveDie(dieToGain, hero.DicePool, MoveDieReason.Effect);

                if(actionWithGainedDie != null) {
                    actionWithGainedDie.Invoke(dieToGain);
                }
            } 
        }



        /// <summary>
        /// Recursive driver. index is the combo to gain now, and diceGained is the shared list
        /// every step appends to; start at index 0 to gain every combo. diceToGain must have an
        /// element at index, so an empty sequence throws from ElementAt.
        /// </summary>
        protected void GainDice(HeroCardController hero, IEnumerable<DieCombo> diceToGain, int index, List<Die> diceGained, bool mustCoverArmorBox, Action<IEnumerable<Die>> responseWithDice)
        {
            DieCombo currentDie = diceToGain.ElementAt(index);

            if (currentDie.DieType != null && currentDie.DieValue != null)
            {
                // Each step continues from inside the previous die's callback, so a discard choice
                // for one combo finishes before the next combo is tried.
                Action<Die> gainNextDieOrDoResponse = (die) =>
                {
					// A null die means none was gained; it is not recorded, but the chain still
					// moves on.
					if(die != null) {
						diceGained.Add(die);
					}

                    if (mustCoverArmorBox && die != null) {
                        SetDieMustCoverArmorBox(die, true);
                    }

					// Example with three combos: index 0, then 1, then 2. After the third die, 3 <
					// 3 fails and responseWithDice receives every die gained. The chain advances
					// only when a step's callback fires.
					if (index + 1 < diceToGain.Count())
                    {
                        GainDice(hero, diceToGain, index + 1, diceGained, mustCoverArmorBox, responseWithDice);
                    }
                    else if (responseWithDice != null)
                    {
                        responseWithDice.Invoke(diceGained);
					}
                };
                // Passes true for allowDiscardFirst and uses the continuation as the per-die
                // callback.
                GainDie(hero, currentDie, true, gainNextDieOrDoResponse);

            } else {
                // A combo missing its type or value logs a warning and ends the chain here. Later
                // combos are not gained and responseWithDice is not called.
                Log.Warning("GainDiceEffectController.DoEffect() called, but a DieCombo had a null DieType or DieValue: " + currentDie.ToString());
            }




        }


		// gets dice via GainDie and returns those that were gained immediately
		protected IEnumerable<Die> GainDice(HeroCardController hero, IEnumerable<DieCombo> dieCombos)
		{
			// Each combo goes through GainDie with no callback, one after another, without waiting
			// for any player choice.
			List<Die> gained = new List<Die>();

			foreach (DieCombo dieCombo in dieCombos)
			{
				// A combo that falls back to the discard path may open its own selection. A die
				// gained that way is not in the returned list, because GainDie returns null on
				// that path.
				Die dieGained = GainDie(hero, dieCombo, true);
				if (dieGained != null)
				{
					gained.Add(dieGained);
				}
			}

			return gained;
		}

		protected IEnumerable<MoveDieAction> DiscardDice(IEnumerable<Die> diceToDiscard)
		{
			// Discarding is a move to the general supply with the DiscardingDice reason; effect
			// notification keeps its default.
			return MoveDice(diceToDiscard, GeneralSupply, MoveDieReason.DiscardingDice);
		}


		protected IEnumerable<MoveDieAction> DiscardDie(Die dieToDiscard)
		{
			// Single-die form of DiscardDice, wrapped with ToEnumerable.
			return MoveDice(dieToDiscard.ToEnumerable(), GeneralSupply, MoveDieReason.DiscardingDice);
		}

		protected void CancelAction(GameAction action)
        {
			GameController.CancelAction(this, action);
		}

		protected void SetTakeDamageValues(TakeDamageAction action, int wounds)
        {
			GameController.SetTakeDamageValues(this, action,wounds);
		}

        protected void SetChallengeBoxDiceCapacity(ChallengeBoxController box)
        {
            GameController.SetChallengeBoxDiceCapacity(this, box);
        }

		#endregion "public" actions, i.e. things that model things for controller

		#region Activate (Select) methods

		protected bool IsActivated<T>(Func<T, bool> criteria = null) where T : Activation
		{
			return GameController.IsActivated<T>(criteria);
		}

		protected void Deactivate(Activation activation)
		{
			GameController.Deactivate(activation);
		}

		protected void Deactivate(Func<Activation, bool> criteria)
		{
			GameController.Deactivate(criteria);
		}
		protected void DeactivateAll(bool exceptPersistent = true)
		{
			// By default persistent activations are kept; pass false to deactivate every
			// activation.
			Func<Activation, bool> criteria = (Activation a) => { return true; };
			if (exceptPersistent)
            {
				criteria = (Activation a) => { return !a.IsPersistent; };
			}
			GameController.DeactivateAll(criteria);

		}

		protected void ActivateExplore(Action<ExploreActivation> reponse = null)
		{
			GameController.ActivateExplore(this, reponse);
        }

		protected void ActivateOpenOrEnterDoors(Action<SelectCardActivation> reponse)
		{
            GameController.ActivateOpenOrEnterDoors(this, reponse);
        }
        protected void ActivateEnterRoomOrFlee(EncounterCardController encounter)
        {
			GameController.ActivateEnterRoomOrFlee(this, encounter);
		}

		protected void ActivateRollDice(IEnumerable<Die> dice, RollDiceReason reason, HeroCardController decisionMaker, Action<RollDiceActivation> response = null, bool notifyEffects = true)
		{
			// Wraps the single decision maker with ToEnumerable and calls the same GameController
			// method as the multi-maker overload below.
			GameController.ActivateRollDice(this, dice, reason, decisionMaker.ToEnumerable(), response, notifyEffects);
		}

        protected void ActivateSkills()
        {
            // Offers every skill of every hero that CanBeActivatedNow allows at this moment;
            // skills that are not ready are simply not activated.
            foreach(HeroCardController hcc in HeroCardControllers)
            {
                foreach (SkillController skillController in hcc.SkillControllers)
                {
                    if (CanBeActivatedNow(skillController)) {
                        ActivateSkill(skillController);
                    }
                }
            }
        }

		protected void ActivateRollDice(IEnumerable<Die> dice, RollDiceReason reason, IEnumerable<HeroCardController> decisionMakers, Action<RollDiceActivation> response = null, bool notifyEffects = true)
		{
			GameController.ActivateRollDice(this, dice, reason, decisionMakers, response, notifyEffects);
		}

		protected void ActivateChallengeBox(ChallengeBoxController box, bool isEnabled, Action<ChallengeBoxActivation> response = null)
		{
			GameController.ActivateChallengeBox(this, box, isEnabled, response);
		}

		// evenIfExists means that even if a ContinueActivation already exists, make another to soak up more phase advances
		protected ContinueActivation ActivateContinue(bool evenIfExists, ContinueReason continueReason, Action<ContinueActivation> response = null)
		{
			// evenIfExists is forwarded unchanged, and response is passed by name.
			return GameController.ActivateContinue(this, evenIfExists, continueReason, response: response);
		}

        /// <summary>
        /// Re-enables only activations that this controller disabled; activations disabled by other
        /// controllers stay disabled. The change is made with isSilent false.
        /// </summary>
        protected void EnableActivations(Func<Activation, bool> activationCriteria = null)
        {
			// interpret the lack of action criteria as "all actions"
			if (activationCriteria == null)
			{
				activationCriteria = (a) => { return true; };
			}

            // find the activations that should be enabled
			IEnumerable<Activation> activations = FindActivations(a => activationCriteria(a) && a.IsDisabledBy(this));

            // set the enabled flag on the action to true
			SetActivationsEnabled(activations, true, false);

		}

		protected void DisableActivations(Func<Activation, bool> criteria)
		{
			GameController.DisableActivations(this, criteria);
		}

		protected void ActivateClaimLoot(EncounterCardController encounterCardController)
        {
			GameController.ActivateClaimLoot(this, encounterCardController);
		}

		protected void ActivatePerilOptions(PerilController perilController)
		{
			GameController.ActivatePerilOptions(this, perilController);
		}

		protected void ActivateConvertExperienceToPotions(int experiencePoints, int numberOfPotions)
		{
			GameController.ActivateConvertExperienceToPotions(this, experiencePoints, numberOfPotions);
		}

		protected void ActivateDescend()
		{
			GameController.ActivateDescend(this);
		}

		protected void ActivateConvertDiceToHeroicDie()
		{
            GameController.ActivateConvertDiceToHeroicDie(this);
		}

		protected void ActivateSkill(SkillController skill)
		{
			GameController.ActivateSkill(this, skill);
		}

		protected void ActivateHeroicFeat(HeroicFeatController feat, HeroicFeatReason reason, Action<HeroicFeatActivation> response = null)
		{
            GameController.ActivateHeroicFeat(this, feat, reason, response);
		}

		protected void ActivateAdjustDiceValue(Quantity quanityOfDice, IEnumerable<Die> diceToActivate, int adjustment, Action<AdjustDiceValueActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectDiceReason reason)
		{
            GameController.ActivateAdjustDiceValue(this, quanityOfDice, diceToActivate, adjustment, response, decisionMakers, reason);
		}

		protected SelectSkillActivation ActivateSelectSkill(IEnumerable<SkillController> skills, SelectSkillReason reason, Action<SelectSkillActivation> response, IEnumerable<HeroCardController> decisionMakers = null)
		{
            return GameController.ActivateSelectSkill(this, skills, reason, response, decisionMakers);
		}

		protected SelectDiceActivation ActivateSelectDice(IEnumerable<Die> diceChoices, Quantity quantityOfDiceToChoose, Action<SelectDiceActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectDiceReason reason, bool deactivateOnProceed = true, IEnumerable<Die> suggestedSelection = null)
		{
			return GameController.ActivateSelectDice(this, diceChoices, quantityOfDiceToChoose, response, decisionMakers, reason, deactivateOnProceed, suggestedSelection);
		}

		protected SelectDieTypeActivation ActivateSelectDieType(IEnumerable<DieType> dieTypeChoices, Action<SelectDieTypeActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectDieTypeReason reason, HeroCardController beneficiaryHeroCardController = null)
		{
			return GameController.ActivateSelectDieType(this, dieTypeChoices, response, decisionMakers, reason, beneficiaryHeroCardController);
		}

		protected SelectEffectActivation ActivateSelectEffect(BaseController source, IEnumerable<EffectChoice> effectChoices, IEnumerable<HeroCardController> decisionMakers, Action<SelectEffectActivation> response = null)
		{
            // Takes the source explicitly instead of using this controller.
            return GameController.ActivateSelectEffect(source, effectChoices, decisionMakers, response);
		}

		protected SelectNumberActivation ActivateSelectNumber(IEnumerable<int> numberChoices, Action<SelectNumberActivation> response, IEnumerable<HeroCardController> decisionMakers, SelectNumberReason reason)
		{
			return GameController.ActivateSelectNumber(this, numberChoices, response, decisionMakers, reason);
		}

		protected void ActivateSelectChallengeBox(IEnumerable<ChallengeBoxController> boxChoices, Action<SelectChallengeBoxActivation> response, SelectChallengeBoxReason reason, IEnumerable<HeroCardController> decisionMakers = null)
		{
			// GameController takes decisionMakers before boxChoices, so the arguments are
			// reordered in this call.
			GameController.ActivateSelectChallengeBox(this, decisionMakers, boxChoices, response, reason);
		}

		protected SelectCardActivation ActivateSelectCard(IEnumerable<CardController> cards, SelectCardsReason reason, Action<SelectCardActivation> response, IEnumerable<HeroCardController> decisionMakers = null, Func<Activation, bool> doNotDisable = null, bool sendToView = true)
		{
			return GameController.ActivateSelectCard(this, cards, reason , response, decisionMakers, doNotDisable, sendToView);
		}

		protected void SelectChallengeBoxAndPlaceDie(HeroCardController hero, IEnumerable<ChallengeBoxController> selectableBoxes, Die die, int setDieValue)
		{
			// Empty choices do nothing: no die is placed and no activation is made.
			if (selectableBoxes.Count() > 0) {

				// only if there are multiple boxes should the user be choosing between them
				if (selectableBoxes.Count() == 1) {
					// A single box is used directly, with no player prompt.
					ChallengeBoxController box = selectableBoxes.First();
					PlaceDieResponse(die, setDieValue, box, hero);
				} else {
					// With several boxes, the hero is the only decision maker and the die goes to
					// whichever box they pick.
					ActivateSelectChallengeBox(selectableBoxes, (SelectChallengeBoxActivation a) => { PlaceDieResponse(die, setDieValue, a.SelectedChallengeBox, hero); }, SelectChallengeBoxReason.PlaceDie, hero.ToEnumerable<HeroCardController>());
				}
			}
		}

		/// <summary>
		/// Sets the value, locks the die, then moves it into the box with
		/// MoveDieReason.PlacingDieInChallengeBox, naming the hero as owner.
		/// </summary>
		private void PlaceDieResponse(Die die, int setDieValue, ChallengeBoxController box, HeroCardController hero)
		{
			if (box != null) {
				SetDieValue(die, setDieValue);
                SetDieLocked(die, true);
				MoveDie(die, box, MoveDieReason.PlacingDieInChallengeBox, ownerHeroCard: hero);
			} else {
				// A null selection logs a warning and leaves the die where it was.
				Log.Warning("PlaceDiceEffectController.PlaceDieResponse() was called, but the SelectedChallengeBox was null.");
			}
		}

		#endregion Activate methods

		#region Any other model inspection, convenience recall, and GameController methods that don't fit into one of the three categories above

		protected bool ShouldRemovePoisonTokenWhenResistingPoison(bool wasSucessful)
		{
			return GameController.ShouldRemovePoisonTokenWhenResistingPoison(wasSucessful);
		}

		protected bool IsCurrentBattleActive()
		{
			return GameController.IsCurrentBattleActive();
		}

        protected int? GetChallengeBoxValue(ChallengeBoxController box, int? initialValue)
        {
			return GameController.GetChallengeBoxValue(box, initialValue);
        }

		// checks the effect and, unless the parent calls the child itself, its child effects
		protected bool CanEffectControllerBeEnabledNow(EffectController effectController)
		{
			// Starts with the effect itself; only if that cannot be enabled now does the loop
			// below look at its children.
			bool enabledNow = effectController.CanBeEnabledNow();

			EffectController effectControllerWalker = effectController;
			// The walk stops at the first child that can be enabled, at the end of the chain, or
			// at an effect whose policy is ParentCallsChild. Example: parent false, policy not
			// ParentCallsChild, child true gives true. Had the parent's policy been
			// ParentCallsChild, the child would not be checked and the result would stay false.
			while (!enabledNow && effectControllerWalker.ChildEffectController != null && effectControllerWalker.ChildEffectPolicy != ChildEffectPolicy.ParentCallsChild)
            {
				enabledNow |= effectControllerWalker.ChildEffectController.CanBeEnabledNow();
				effectControllerWalker = effectControllerWalker.ChildEffectController;
			}
			return enabledNow;
		}

		protected bool HasSkillBeenUsedThisTurnOrRound(SkillController skillController)
		{
			return GameController.HasSkillBeenUsedThisTurnOrRound(skillController);
		}
		protected bool HasSkillBeenUsedThisFloor(SkillController skillController)
		{
			return GameController.HasSkillBeenUsedThisFloor(skillController);
		}

		protected bool CanClaimLoot()
        {
			return GameController.CanClaimLoot();
        }

		protected bool CanDiceBeRerolled()
		{
			return GameController.CanDiceBeRerolled();
		}

        protected bool CanDieValuesBeIncreased()
        {
			return GameController.CanDieValuesBeIncreased();
        }

		protected bool MustResistPoison()
        {
			return GameController.MustResistPoison();
        }

		protected bool HasDoorBeenOpenedThisTurn(EncounterCardController door)
        {
			return GameController.HasDoorBeenOpenedThisTurn(door);
        }

		protected bool HaveDiceBeenRolledThisTurnOrRound()
		{
			return GameController.HaveDiceBeenRolledThisTurnOrRound();
		}

		protected bool WillHeroSurviveDamage(HeroCardController hero)
		{
			return GameController.WillHeroSurviveDamage(hero);
		}

		protected bool CanExplore()
		{
			return GameController.CanExplore();
        }


		protected bool CanHeroEverUseSkill(HeroCardController hero, SkillController skill, out EffectController effectThatPreventsSkillGain)
		{
			return GameController.CanHeroEverUseSkill(hero, skill, out effectThatPreventsSkillGain);
		}

		protected bool CanOpenOrEnterDoor()
		{
			// Forwards to the plural CanOpenOrEnterDoors.
			return GameController.CanOpenOrEnterDoors();
		}

        protected bool ShouldActivateHeroicFeat(HeroCardController hero)
        {
            return GameController.ShouldActivateHeroicFeat(hero);
        }

		protected Die GetLowestDie(IEnumerable<Die> dice)
		{
			// Dice without a current value are ignored; if none remain the result is null.
			var ableToHaveValue = dice.Where(d => d.HasCurrentValue);
			if(ableToHaveValue.Count() > 0){
				// OrderBy keeps input order among equal keys, so for values 4, 2, 2 the first die
				// showing 2 is returned.
				return ableToHaveValue.OrderBy(d => (int)d.CurrentValue).FirstOrDefault();
			}
			return null;
		}

		protected bool AreAllArmorBoxesCovered()
		{
			return GameController.AreAllArmorBoxesCovered();
		}

		protected bool IsDieLockedInArmorBox(Die die)
        {
			return GameController.IsDieLockedInArmorBox(die);
		}

		protected bool DoAnyNonArmorBoxesContainDice()
		{
			return GameController.DoAnyNonArmorBoxesContainDice();
		}

		protected bool DoAnyArmorBoxesHaveSpaceForMoreDice()
		{
			return GameController.DoAnyArmorBoxesHaveSpaceForMoreDice();
		}

		protected bool CanDieBePlacedInChallengeBox(Die die, ChallengeBoxController box)
		{
			return GameController.CanDieBePlacedInChallengeBox(die, box);
		}

		protected bool IsValidDieTypeForChallengeBox(Die die, ChallengeBoxController box)
		{
			return GameController.IsValidDieTypeForChallengeBox(die, box);
		}


		protected bool CanConvertExperiencePointsToPotionTokens()
		{
			return GameController.CanConvertExperienceToPotionTokens();
		}

		protected bool CanLevelUp() {
            return GameController.CanLevelUp();
        }

		protected bool IsInRoom(EncounterCardController room = null)
        {
            return GameController.IsInRoom(room);
        }



        protected bool CanBeActivatedNow(SkillController skillController)
        {
            return GameController.CanBeActivatedNow(skillController);
		}

        protected bool IsValidDieTypeForSkill(Die die, SkillController skill)
        {
            // Heroic dice always fit a skill; any other die must pass the skill's CostDieType
            // check against its own type.
            if (die.DieType == DieType.Heroic)
            {
                return true;
            }
            if (skill.CostDieType.HasValueWhere(d => die.DieType == d))
            {
                return true;
            }
            return false;
        }

        protected bool IsChallengeBoxArmor(ChallengeBoxController box)
        {
			return GameController.IsChallengeBoxArmor(box);
        }

		protected bool CanGatherAllDice()
		{
			return GameController.CanGatherAllDice();
		}

		#endregion

		#region Properties of the model are used to do things that conventionally have effects hold custom information about themselves

		protected void ClearProperty(string key)
		{
			BaseModel.ClearProperty(key);
		}

		// all of these properties are model things that can be set by effect controllers or scripts.
		// but since holding a controller on a model is memory leak fodder, we put the information here via strings and int* instead
		protected void SetPropertyString(string key, string value)
		{
			BaseModel.SetPropertyString(key, value);
		}

		protected void SetPropertyBool(string key, bool? value)
		{
			this.BaseModel.SetPropertyBool(key, value);
		}

		protected void SetPropertyInt(string key, int? value)
		{
			this.BaseModel.SetPropertyInt(key, value);
		}

        protected void SetPropertyDieType(string key, DieType? value)
        {
            this.BaseModel.SetPropertyDieType(key, value);
        }

		// store the card's instance identifier to find the target card exactly
		protected void SetPropertyCard(string key, CardController card)
		{
			// The card is stored as its InstanceIdentifier under the prefixed key, so key "Target"
			// is saved as LookupCardByInstanceIdentifier followed by "Target". A null card stores
			// null, which GetPropertyCardController reads back as no card.
			string idKey = BaseController.LookupCardByInstanceIdentifier + key;
			if (card != null)
			{
				SetPropertyInt(idKey, card.InstanceIdentifier);
			}
			else
			{
				SetPropertyInt(idKey, null);
			}
		}

		// store the box's instance identifier to find the target box exactly
        protected void SetPropertyChallengeBoxController(string key, ChallengeBoxController box)
		{
			// Boxes use the same scheme with their own prefix, so a card and a box saved under the
			// same key don't overwrite each other.
			string idKey = BaseController.LookupChallengeBoxByInstanceIdentifier + key;
			if (box != null)
			{
				SetPropertyInt(idKey, box.InstanceIdentifier);
			}
			else
			{
				SetPropertyInt(idKey, null);
			}
		}
        private string GenerateUniqueCardString(CardController card)
		{
			// Joins the card's Identifier with its InstanceIdentifier.
			return card.Identifier + card.InstanceIdentifier;
		}

        protected void IncrementProperty(string key)
		{
            BaseModel.IncrementProperty(key);
		}

		protected int? GetPropertyInt(string key)
		{
			return BaseModel.GetPropertyInt(key);
		}

        protected DieType? GetPropertyDieType(string key)
        {
            return BaseModel.GetPropertyDieType(key);
        }

		protected bool? GetPropertyBool(string key, bool? valueIfNotSet)
		{
			// An unset value comes back null and is replaced by valueIfNotSet; a stored false is
			// returned as false, not as the default.
			bool? value = BaseModel.GetPropertyBool(key);
			if (value != null)
			{
				bool boolValue = (bool)value;
				return boolValue;
			}
			return valueIfNotSet;
		}

		protected string GetPropertyString(string key)
		{
			return BaseModel.GetPropertyString(key);
		}

		// use the key along with the constant lookup identifier to find the target controller exactly
		protected EncounterCardController GetPropertyEncounterCardController(string key)
		{
            // Returns null and logs a warning when nothing is stored, the card is not found, or it
            // is not an encounter card.
            CardController card = GetPropertyCardController(key);
            if(card != null && card.IsEncounter) {
                return card.ToEncounter();
            }
            Log.Warning("GetPropertyEncounterCardController() called, but either " + key + " was not found or is not an EncounterCardController.");
            return null;
		}

        protected CardController GetPropertyCardController(string key)
        {
            string idKey = BaseController.LookupCardByInstanceIdentifier + key;
            // Reads the instance identifier saved by SetPropertyCard under the same prefixed key.
            int? cardInstance = GetPropertyInt(idKey);

            if (cardInstance != null) {
                // Matches on instance identifier across all card controllers; a stored null
                // returns null without searching.
                return FindCardController(cc => cc.InstanceIdentifier == cardInstance);
            }
            return null;
        }

		protected Die GetPropertyDie(string key)
		{
            string idKey = BaseController.LookupDieByIndexIdentifier + key;
            // Dice are found by Index; the first die whose Index equals the stored value is used,
            // or null if none does.
            int? dieInstance = GetPropertyInt(idKey);

            if (dieInstance != null) {
                return FindDice((d) => d.Index == dieInstance).FirstOrDefault();
            }
            return null;
		}

        protected void SetPropertyDie(string key, Die die)
        {
            // A null die stores null under the key, which GetPropertyDie reads back as no die.
            string idKey = BaseController.LookupDieByIndexIdentifier + key;
            if(die != null) {
                SetPropertyInt(idKey, die.Index);
            } else {
                SetPropertyInt(idKey, null);
            }
        }

		// stores each die under the key plus its position, clearing any leftover positions from before
        protected void SetPropertyDice(string key, IEnumerable<Die> dice)
        {
            // The old count comes from GetPropertyDice, so it is the unbroken run of stored dice
            // that still resolve. Example: three dice stored before and one now gives max 3.
            // key+"0" gets the new die, and key+"1" and key+"2" are cleared.
            int max = Math.Max(GetPropertyDice(key).Count(), dice.Count());
            for(int i = 0; i < max; ++i) {
                if(i < dice.Count()) {
                    SetPropertyDie(key + i, dice.ElementAt(i));
                } else {
                    SetPropertyDie(key + i, null);
                }
            }

        }

        protected void SetPropertyChallengeBoxControllers(string key, IEnumerable<ChallengeBoxController> boxes)
        {
            // Same scheme for boxes; the old count comes from lookups across all challenges.
            int max = Math.Max(GetPropertyActiveChallengeBoxControllers(key).Count(), boxes.Count());
            for (int i = 0; i < max; ++i)
            {
                if (i < boxes.Count())
                {
                    SetPropertyChallengeBoxController(key + i, boxes.ElementAt(i));
                }
                else
                {
                    SetPropertyChallengeBoxController(key + i, null);
                }
            }

        }


		// looks up at most 100 dice, stopping at the first lookup that doesn't resolve
		protected IEnumerable<Die> GetPropertyDice(string key)
        {
			List<Die> dice = new List<Die>();

			// Example: if key+"0" and key+"2" resolve but key+"1" does not, only the first die is
			// returned.
			for(int i=0; i<100; ++i)
            {
				Die propertyDie = GetPropertyDie(key + i);
				if (propertyDie == null) {
					break;
				}
				dice.Add(propertyDie);
            }

			return dice;

        }

		protected IEnumerable<ChallengeBoxController> GetPropertyActiveChallengeBoxControllers(string key)
		{
			List<ChallengeBoxController> controllers = new List<ChallengeBoxController>();

			// Same rule for boxes: at most 100, ending at the first position that does not resolve
			// to an active box.
			for (int i = 0; i < 100; ++i)
			{
				ChallengeBoxController propertyBoxController = GetPropertyActiveChallengeBoxController(key + i);
				if (propertyBoxController == null)
				{
					break;
				}
				controllers.Add(propertyBoxController);
			}

			return controllers;

		}

		protected HeroCardController GetPropertyHeroCardController(string key)
		{
            CardController theCard = GetPropertyCardController(key);
            // Null unless the stored card exists and is a hero card.
            if(theCard != null && theCard.IsHero) {
                return theCard.ToHero();
            }
            return null;
		}

		// uses the box instance identifier stored under the key
		protected ChallengeBoxController GetPropertyActiveChallengeBoxController(string key)
		{
			string idKey = BaseController.LookupChallengeBoxByInstanceIdentifier + key;
			int? challengeInstance = GetPropertyInt(idKey);

			if (challengeInstance != null) {
				// Passes false, so active boxes of any challenge are searched, not just the
				// current one.
				return FindActiveChallengeBoxController(cbc => cbc.InstanceIdentifier == challengeInstance, false);
			}
			return null;
		}
		#endregion

		// methods which don't do anything but ask the game controller something, but have to have a reference to the game controller to know that (a convenience/organization thing)

		protected bool HasActivations(BaseController source)
		{
			return GameController.HasActivations(source);
		}

        protected void CheckForConvertExperiencePointsToPotionTokenActivation()
        {
            GameController.CheckForConvertExperiencePointsToPotionTokenActivation(this);
        }

        protected bool IsTakeDamageAction(GameAction action, Func<TakeDamageAction, bool> criteria)
		{
			return IsGameAction(action, criteria);
		}
        protected bool IsStrikingBoss(GameAction action)
		{
			// True only for a TakeDamageAction whose BossTakingDamage is set.
			return IsTakeDamageAction(action, (tda) => { return tda.BossTakingDamage != null; });
		}

		protected bool IsSpendTimeAction(GameAction action, Func<SpendTimeAction, bool> criteria)
		{
			return IsGameAction(action, criteria);
		}

		protected bool IsSufferConsequencesAction(GameAction action, Func<SufferConsequencesAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}

        // convenience method
        private bool IsGameAction<T>(GameAction action, Func<T,bool> criteria) where T : GameAction {
            // A null filter accepts any action of type T.
            if(criteria == null) {
                criteria = (a) => { return true; };
            }
			// The type check is exact, so an action whose runtime type derives from T does not
			// match. The && keeps the cast and the criteria from running unless the type matches.
			// A null action throws from GetType.
			if (action.GetType().Equals(typeof(T)) && criteria((T)action))
			{
				return true;
			}
			return false;
        }
		// convenience method
		private bool IsActivation<T>(Activation activation, Func<T, bool> criteria) where T : Activation
		{
			if (criteria == null)
			{
				criteria = (a) => { return true; };
			}
			// Same exact-type rule as IsGameAction: a subclass of T does not match, and a null
			// activation throws.
			if (activation.GetType().Equals(typeof(T)) && criteria((T)activation))
			{
				return true;
			}
			return false;
		}

        protected bool IsPotionIdentified(string identifier) {
            return GameController.IsPotionIdentified(identifier);
        }
        protected bool IsCurrentChallengeFoe() {
            return GameController.IsCurrentChallengeFoe();
        }
        protected bool IsCurrentChallengeCombat() {
            return GameController.IsCurrentChallengeCombat();
        }
        protected bool IsCurrentChallengeBoss() {
            return GameController.IsCurrentChallengeBoss();
        }
        protected bool IsCurrentChallengePeril() {
            return GameController.IsCurrentChallengePeril();
        }
        protected bool IsCurrentState(StateType stateType) {
            return GameController.IsCurrentState(stateType);
        }

        protected bool IsOpenDoorAction(GameAction action, Func<OpenDoorAction, bool> criteria = null) {
            // Like every Is...Action helper below, this is an exact-type check plus an optional
            // filter, done by IsGameAction.
            return IsGameAction(action, criteria);
        }
		protected bool IsMoveCardAction(GameAction action, Func<MoveCardAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}
		protected bool IsMoveDieAction(GameAction action, Func<MoveDieAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}
		protected bool IsSetActivationEnabledAction(GameAction action, Func<SetActivationsEnabledAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}
		protected bool IsExploreAction(GameAction action, Func<ExploreAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}
		protected bool IsAdjustChallengeBoxValueAction(GameAction action, Func<AdjustChallengeBoxValueAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
        }
		protected bool IsHealDamageAction(GameAction action, Func<HealDamageAction, bool> criteria = null)
        {
            return IsGameAction(action, criteria);
		}
		protected bool IsAdjustPotionTokensAction(GameAction action, Func<AdjustPotionTokensAction, bool> criteria = null)
        {
            return IsGameAction(action, criteria);
		}

		protected bool IsGainExperiencePointsAction(GameAction action, Func<GainExperiencePointsAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}
        protected bool IsLeaveRoomAction(GameAction action, Func<LeaveRoomAction, bool> criteria = null)
        {
            return IsGameAction(action, criteria);
        }
        protected bool IsPreventWoundsAction(GameAction action, Func<PreventWoundsAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
        }
		protected bool IsChangeStateAction(GameAction action, Func<ChangeStateAction, bool> criteria = null)
        {
            return IsGameAction(action, criteria);
        }
		protected bool IsRollDiceAction(GameAction action, Func<RollDiceAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}

		protected bool IsGatherDiceAction(GameAction action, Func<GatherDiceAction, bool> criteria = null)
		{
			return IsGameAction(action, criteria);
		}

        protected bool IsFleeAction(GameAction action, Func<FleeAction, bool> criteria = null)
        {
            return IsGameAction(action, criteria);
        }
		protected bool IsHeroicFeatActivation(Activation activation, Func<HeroicFeatActivation, bool> criteria = null)
		{
			// Goes through IsActivation, so only an activation whose runtime type is exactly
			// HeroicFeatActivation can match.
			return IsActivation(activation, criteria);
		}
		protected bool IsSelectEffectActivation(Activation activation, Func<SelectEffectActivation, bool> criteria = null)
		{
            return IsActivation(activation, criteria);
		}
	}
}

/*
 * Holds the complete state of one game. The constructor builds it in a fixed order, and other code
 * then moves it forward through the public setters for state, challenge, level, potion tokens and
 * ending. The order matters: IsForestOfShadowsMode needs DeckTypes and DungeonCard, CreateDice and
 * CreateTheOneDeck need the locations, and the difficulty step needs the filled deck and the
 * levels. Computed properties such as ActiveLocations, Dice and Cards build fresh collections on
 * every access. A tree of FlowInfo records hangs from RootFlowInfo.
 */
using System;
using Handelabra;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
	public class Game
    {
        public int SavedModelVersion { get; private set; }

        public int SavedAchievementSupportVersion { get; private set; }

		private List<State> _states;
		public IEnumerable<State> States { get { return _states; } }

		public DungeonCard DungeonCard { get; private set; }

		private List<HeroCard> _heroCards;
		public IEnumerable<HeroCard> HeroCards { get { return _heroCards; } }

		private List<EncounterCard> _encounterCards;
		public IEnumerable<EncounterCard> EncounterCards { get { return _encounterCards; } }

		public State CurrentState { get; private set; }

        public State OverrideNextState { get; private set; }

		/// <summary>
		/// Excluded from serialization. After a load the seed is gone, and RecreateRNG supplies an
		/// unseeded generator.
		/// </summary>
		[field: NonSerialized]
		public System.Random RNG { get; private set; }

		[System.Runtime.Serialization.OnDeserialized]
		private void RecreateRNG(System.Runtime.Serialization.StreamingContext context)
		{
			this.RNG = new System.Random();
		}

		public Location GeneralSupply { get; private set; }

        public Location Deck { get; private set; }

        public Location Discard { get; private set; }

        public Location OutOfGame { get; private set; }

        public Location DoorArea { get; private set; }

        public Location IdentifiedPotions { get; private set; }

		private List<Potion> _potions;
		public IEnumerable<Potion> InitialPotions { get { return _potions; } }

		public IEnumerable<Potion> Potions
		{
			get
			{
				// Lists the initial potions first, then the potions of identified encounter cards.
				// The card potions come in the reverse of the order IdentifiedPotions.Cards yields
				// them.
				var cardPotions = IdentifiedPotions.Cards.Where(c => c is EncounterCard && (c as EncounterCard).HasPotionReward).Select(cc => (cc as EncounterCard).Potion);
				return this.InitialPotions.Concat(cardPotions.Reverse());
			}
		}

		private List<Level> _levels;
		public IEnumerable<Level> Levels { get { return _levels; } }

		public StairsCard StairsCard { get; private set; }

		public int NumberOfPotionTokens { get; private set; }

		public int CurrentLevelNumber { get; private set; }

		/// <summary>
		/// CurrentLevelNumber is 1-based, so 1 maps to the first Level. A number outside 1..4 makes
		/// ElementAt throw.
		/// </summary>
		public Level CurrentLevel { get { return Levels.ElementAt(CurrentLevelNumber - 1); } }

		public Challenge CurrentChallenge { get; private set; }

		public EndingResult? GameOverEndingResult { get; private set; }

        public FlowInfo RootFlowInfo { get; private set; }

        public Journal Journal { get; private set; }

        public int CurrentTurnIndex { get; private set; }

        public int? CurrentRoundIndex { get; private set; }

		/// <summary>
		/// This is a serialized string that can be deserialized back into the original ViewData.
		/// </summary>
		public string ViewData { get; set; }

        public Difficulty Difficulty { get; set; }

        public bool HasRecordedPlayedGameInfo { get; set; }

        public bool IsUsingChecklists { get; private set; }

        public bool IsForestOfShadowsMode
        {
			get
			{
                // Guards the period before the constructor assigns DeckTypes.
                if (DeckTypes == null)
                {
                    return false;
                }

                // Forest of Shadows mode is on if the dungeon comes from that expansion, even when
                // the deck types do not include ForestOfShadows, and also the other way round.
                return DungeonCard.DungeonCardDefinition.ExpansionIdentifier == "ForestOfShadows" || DeckTypes.Contains(DeckType.ForestOfShadows);
			}
        }

		public IEnumerable<DeckType> DeckTypes { get; private set; }

		public Die PoisonDie { get; private set; }

        #region Computed Properties

        public IEnumerable<Location> GameLocations
		{
			get
			{
				// Returns a new array on each call, always listing the same six fixed locations.
				return new Location[]
				{
					GeneralSupply,
					Deck,
					Discard,
					OutOfGame,
					IdentifiedPotions,
					DoorArea
				};
			}
		}

		public Peril CurrentPeril
		{
			get
			{
                if (this.CurrentChallenge != null && this.CurrentChallenge.IsPeril)
				{
                    return this.CurrentChallenge as Peril;
				}
				return null;
			}
		}

        public PerilOption CurrentPerilOption
		{
			get
			{
                if (this.CurrentPeril != null)
				{
                    return this.CurrentPeril.ChosenPerilOption;
				}
				return null;
			}
		}

		public IEnumerable<Location> ActiveLocations
		{
			get
			{
				var locations = new List<Location>();
        		locations.AddRange(this.GameLocations);
				locations.AddRange(this.HeroCards.SelectMany(hc => hc.Locations));
				// The dungeon card's active challenge boxes count as locations, so dice placed on
				// them appear in Dice.
				locations.AddRange(this.DungeonCard.ActiveChallengeBoxes.Select(cb => cb as Location));
				locations.AddRange(Levels.Select(l => l.ExperienceLocation));
				locations.AddRange(this.HeroCards.SelectMany(hc => hc.Skills).Select(s => s.PaymentLocation));
				locations.AddRange(this.HeroCards.Select(hc => hc.HeroicFeat.Storage));

                // The current challenge's boxes are included only while a challenge is set.
                if (CurrentChallenge != null)
                {
                	locations.AddRange(this.CurrentChallenge.ChallengeBoxes.Select(cb => cb as Location));
				}

				return locations;
			}
		}

		/// <summary>
		/// Unlike ActiveLocations, this omits the dungeon card's general active boxes. It adds a
		/// foe's extra boxes only for combat foes, and for perils the chosen option's box plus the
		/// dungeon's peril boxes.
		/// </summary>
		public IEnumerable<ChallengeBox> ActiveChallengeBoxes
		{
			get
			{
				var boxes = new List<ChallengeBox>();
         		var dungeonCard = this.DungeonCard.ActiveChallengeBoxes;
				if (CurrentChallenge != null)
				{
					if (CurrentChallenge.IsCombat)
					{
						boxes.AddRange(CurrentChallenge.ChallengeBoxes);
						if (CurrentChallenge.IsFoe)
						{
							boxes.AddRange(DungeonCard.ActiveFoeChallengeBoxes);
						}
					}
					else if (CurrentChallenge.IsPeril)
					{
						boxes.Add(CurrentPerilOption.ChallengeBox);
						boxes.AddRange(DungeonCard.ActivePerilChallengeBoxes);
					}	
				}

				// Door-area encounter boxes with dynamic values are added whether or not a
				// challenge is current.
				boxes.AddRange(DoorArea.EncounterCards
				                       .SelectMany(ec => ec.Challenge
				                                           .ChallengeBoxes
				                                           .Where(cb => cb.HasDynamicBoxValue)));

				return boxes;
			}
		}

		public IEnumerable<Die> Dice
		{
			get
			{
                // Only dice in ActiveLocations are seen, so a die held anywhere else is absent
                // from this sequence.
                return ActiveLocations.SelectMany(l => l.Dice);
			}
		}

		public IEnumerable<Card> Cards
		{
			get
			{
				var cards = new List<Card>();
				cards.AddRange(this.HeroCards.Select(hc => hc as Card));
				cards.AddRange(this.EncounterCards.Select(ec => ec as Card));
				cards.Add(StairsCard);
				cards.Add(DungeonCard);
				return cards;
			}
		}

		public bool IsGameOver
		{
			get
			{
				return GameOverEndingResult.HasValue;
			}
		}

        public bool IsHybridDeck
        {
			get { 
				// The default of BaseGame alone gives false; any two deck types make the deck
				// hybrid.
				return DeckTypes.Count() > 1; 
			}
        }
        #endregion

        public Game(string dungeonIdentifier, 
                    IEnumerable<string> heroIdentifiers, 
                    IEnumerable<string> initialPotionIdentifiers,
                    int? randomSeed = null,
                    Difficulty difficulty = Difficulty.Veteran,
				    Dictionary<string, Checklist> checklists = null,
				    IEnumerable<DeckType> deckTypes = null
                    )
        {
            this.SavedModelVersion = 1;
            this.SavedAchievementSupportVersion = 1;

            if (deckTypes == null)
            {
                // Without explicit deck types, only the base game deck is used.
                this.DeckTypes = new DeckType[] { DeckType.BaseGame };
            }
            else
            {
                // Copies the caller's sequence, so later changes to it do not alter this game.
                this.DeckTypes = deckTypes.ToList();
            }

			if (randomSeed.HasValue)
			{
				// A fixed seed makes the deck shuffle in CreateTheOneDeck repeatable, until a save
				// and load replaces the generator.
				this.RNG = new System.Random(randomSeed.Value);
			}
			else
			{
				this.RNG = new System.Random();
			}

			this.Difficulty = difficulty;
			Journal = new Journal();

			CreateHeroes(heroIdentifiers, checklists);
            CreateDungeon(dungeonIdentifier);
			CreateStates();
			CreateLocations();
            CreateDice();
            CreateLevels();
            CreateTheOneDeck();
			CreateInitialPotions(initialPotionIdentifiers);
            if (IsForestOfShadowsMode)
            {
                CreatePoisonTokens();
            }
			// Must run after the deck and levels exist, because Standard moves the top deck card
			// into level 1 experience. It also overwrites the supply potion tokens that
			// CreateInitialPotions set.
			MakeDifficultyAdjustments();

			if (checklists != null)
			{
                // Checklists run last, so their setup changes apply on top of the difficulty
                // changes.
                MakeChecklistAdjustments(checklists.Values);
			}

            this.HasRecordedPlayedGameInfo = false;
        }

        private void CreateDungeon(string dungeonIdentifier)
        {
			var dungeonCardDefinition = DefinitionCache.GetDungeonCardDefinition(dungeonIdentifier);
			this.DungeonCard = new DungeonCard(dungeonCardDefinition);
        }

        private void CreateStates()
        {
            _states = new List<State>();

			// Creates one State per StateType value, skipping ResistPoison outside Forest of
			// Shadows mode.
			foreach ( object o in Enum.GetValues(typeof(StateType)) )
			{
                bool addThisStateType = true;

				// Exclude any states that can't be reached (ie: forest of shadows only)
				if ( (StateType)o == StateType.ResistPoison && !this.IsForestOfShadowsMode )
				{
					addThisStateType = false;
				}

				if ( addThisStateType )
				{
					var state = new State((StateType)o);
	                _states.Add(state);
				}
			}
        }

		private void CreateLocations()
		{
			GeneralSupply = new Location(LocationType.GeneralSupply, this);
            Deck = new Location(LocationType.Deck, this);
            Discard = new Location(LocationType.Discard, this);
            OutOfGame = new Location(LocationType.OutOfGame, this);
            IdentifiedPotions = new Location(LocationType.IdentifiedPotions, this);
            DoorArea = new Location(LocationType.DoorArea, this, numberOfCardSlots: 4);
		}

        private void CreateDice()
        {
			foreach ( object dt in Enum.GetValues(typeof(DieType)) )
			{
                // For example, three eight-die types plus the six Heroic dice make 30 dice in the
                // general supply.
                if ( (DieType)dt == DieType.Poison ){ continue; } // Don't add poison dice by default

                int numberOfDice = (DieType)dt == DieType.Heroic ? 6 : 8;
				for ( int i = 0; i < numberOfDice; i++ )
				{
					var d = new Die((DieType)dt);
					this.GeneralSupply.AddDie(d);
				}
			}

            if (IsForestOfShadowsMode)
            {
				// The single poison die starts out of the game rather than in the supply.
				this.PoisonDie = new Die(DieType.Poison);
				this.OutOfGame.AddDie(PoisonDie);
			}
        }

		private void CreateHeroes(IEnumerable<string> heroIdentifiers, Dictionary<string, Checklist> checklists)
		{
			_heroCards = new List<HeroCard>();
			int numberOfHeroes = heroIdentifiers.Count();
			// Only the first two identifiers can become heroes; each later one is logged and
			// skipped.
			for (int i = 0; i < numberOfHeroes; i++)
			{
				if (i + 1 <= 2)
				{
					var definition = DefinitionCache.GetHeroCardDefinition( heroIdentifiers.ElementAt(i) );

					if (definition != null)
					{
						BasicSkillCardDefinition basicSkillDefinition = null;
						IEnumerable<Talent> talents = null;
						// A checklist stored under the hero's definition identifier supplies the
						// basic skill and talents; otherwise both stay null.
						if ( checklists != null && checklists.ContainsKey( definition.Identifier ) )
						{
							var checklist = checklists[ definition.Identifier ];
							basicSkillDefinition = checklist.ChosenBasicSkillCardDefinition;
							talents = checklist.ActiveTalents;
						}

						var hero = new HeroCard(definition, basicSkillDefinition, talents);
						
						if (hero != null)
						{
							// The card side follows the number of identifiers requested, capped at
							// 2, not the number of heroes actually created. Three identifiers give
							// side 2 to both heroes, and one gives side 1.
							numberOfHeroes = Math.Min( numberOfHeroes, 2 );
							hero.SetCardSide( numberOfHeroes );
							_heroCards.Add(hero);
						}
					}
				}
				else
				{
                    Log.Warning("Could not create hero: " + heroIdentifiers.ElementAt(i) + " because there were already the maximum number of heroes created! (" + 2 + ")");
				}
			}
		}

		/// <summary>
		/// Rebuilds both the encounter list and the deck contents, creating one card per canonical
		/// identifier of each chosen deck type.
		/// </summary>
		public void CreateTheOneDeck()
		{
			_encounterCards = new List<EncounterCard>();
         
            var identifiers = new List<string>();
            
			if ( DeckTypes.Contains( DeckType.BaseGame ) )
			{
				identifiers.AddRange( Constants.CanonicalEncounterIdentifiersBaseGame );
			}

			if ( DeckTypes.Contains( DeckType.ForestOfShadows ) )
			{
				identifiers.AddRange( Constants.CanonicalEncounterIdentifiersForestOfShadows );
			}

			List<EncounterCard> basicTheOneDeck = new List<EncounterCard>();
			foreach ( string encounterIdentifier in identifiers )
            {
                basicTheOneDeck.AddRange( CreateCards( encounterIdentifier, 1 ) );
			}

			if ( this.IsHybridDeck )
            {
                // A hybrid deck keeps only cards that have a gate or a leaf.
                basicTheOneDeck = basicTheOneDeck.Where(ec => ec.HasGate || ec.HasLeaf).ToList();
			}

            _encounterCards.AddRange(basicTheOneDeck);
            basicTheOneDeck.ForEach(c => this.Deck.AddCard(c));			

			// The stairs card is added after the shuffle, so the shuffle does not decide its
			// place; the second AddCard argument does.
			this.Deck.ShuffleCards(RNG);
 
            StairsCard = new StairsCard();
			Deck.AddCard(StairsCard, true);
		}

        private IEnumerable<EncounterCard> CreateCards(string identifier, int numberToCreate)
        {
			var encounterCards = new List<EncounterCard>();

     		for (int i = 0; i < numberToCreate; i++)
			{
				var definition = DefinitionCache.GetEncounterCardDefinition(identifier);
				if (definition != null)
				{
					var encounterCard = new EncounterCard(definition);
					encounterCards.Add(encounterCard);
				}
				else
				{
					// A missing definition only logs an error, so the deck ends up one card short.
					Log.Error("Could not find EncounterCardDefintion for: " + identifier);
				}
			}

            return encounterCards;
        }

        public void CreateInitialPotions(IEnumerable<string> potionIdentifiers)
        {
			_potions = new List<Potion>();

			foreach ( string identifier in potionIdentifiers )
			{
				// Null and empty identifiers are skipped.
				if ( !string.IsNullOrEmpty( identifier ) )
				{
                    var potion = new Potion(DefinitionCache.GetPotionDefinition(identifier), null);
                    _potions.Add(potion);
                }
            }

            this.NumberOfPotionTokens = 1;
            // Later replaced by MakeDifficultyAdjustments with 6 minus the tokens held.
            this.GeneralSupply.SetPotionTokenCount(5);
        }

		public void CreatePoisonTokens()
        {
			this.GeneralSupply.SetPoisonTokenCount(8);
        }

        public void CreateLevels()
        {
            _levels = new List<Level>();
            // Always four levels, numbered 1 to 4 when their definitions are fetched.
            for (int i = 1; i <= 4; i++)
            {
                Level level = new Level(DefinitionCache.GetLevelDefinition(i));
                _levels.Add(level);
            }

            CurrentLevelNumber = 1;
        }
        
		private void MakeDifficultyAdjustments()
		{
            switch (this.Difficulty)
            {
				case Difficulty.Novice:
                    // Novice starts on level 2 with 2 tokens, leaving 4 in the supply.
                    CurrentLevelNumber = 2;
                    NumberOfPotionTokens = 2;
                    break;
                case Difficulty.Standard:
                    // Move the top card of the deck to level 1 experience
                    var card = Deck.TopCard;
                    Deck.RemoveCard(card);
                    CurrentLevel.ExperienceLocation.AddCard(card);
                    break;
                case Difficulty.Fearless:
                    // Fearless holds no tokens, so the supply gets all 6; Veteran keeps 1, leaving
                    // 5.
                    NumberOfPotionTokens = 0;
                    break;
				default:
					break;
            }

            this.GeneralSupply.SetPotionTokenCount(6 - NumberOfPotionTokens);
		}

		private void MakeChecklistAdjustments(IEnumerable<Checklist> checklists)
        {
			if ( checklists != null )
			{
				foreach ( var checklist in checklists )
				{
                    checklist.ModifyGameSetup(this);
                    // Set only when at least one checklist is present, so an empty dictionary
                    // leaves it false.
                    this.IsUsingChecklists = true;
                }
            }
        }

		public void SetOverrideNextState(State state)
		{
			this.OverrideNextState = state;
		}

		public void SetCurrentState(State state)
		{
			CurrentState = state;
		}

		public void SetCurrentChallenge(Challenge challenge)
		{
			this.CurrentChallenge = challenge;
		}

        public void SetCurrentLevelNumber(int levelNumber)
        {
            this.CurrentLevelNumber = levelNumber;
        }

        public void AdjustAvailablePotionTokens(int adjustment)
        {
            // No bounds are applied here; the caller decides what range is valid.
            this.NumberOfPotionTokens += adjustment;
        }
		
		public void SetGameOverEndingResult(EndingResult endingResult)
		{
			GameOverEndingResult = endingResult;
		}

		public static string GetStackTrace()
        {
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
            return st.ToString();
        }

		public override string ToString()
		{
			// Collection-valued properties print through their own ToString, which for lists and
			// LINQ sequences gives the type name, not the contents. Reading CurrentLevel here also
			// throws if the level number is out of range.
			return $"[Game: States={States}, DungeonCard={DungeonCard}, HeroCards={HeroCards}, EncounterCards={EncounterCards}, CurrentState={CurrentState}, OverrideNextState={OverrideNextState}, RNG={RNG}, GeneralSupply={GeneralSupply}, Deck={Deck}, Discard={Discard}, OutOfGame={OutOfGame}, DoorArea={DoorArea}, IdentifiedPotions={IdentifiedPotions}, InitialPotions={InitialPotions}, Levels={Levels}, StairsCard={StairsCard}, NumberOfPotionTokens={NumberOfPotionTokens}, CurrentLevelNumber={CurrentLevelNumber}, CurrentLevel={CurrentLevel}, CurrentChallenge={CurrentChallenge}, GameOverEndingResult={GameOverEndingResult}, GameLocations={GameLocations}, ActiveLocations={ActiveLocations}, Dice={Dice}, Cards={Cards}, IsGameOver={IsGameOver}]";
		}

        #region Flow Info
		/// <summary>
		///  Creates a FlowInfo for a roll of the given dice and adds it to the flow tree.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="dice">Dice.</param>
		public FlowInfo AddRollDiceFlowInfo(BaseModel source, IEnumerable<Die> dice)
        {
            FlowInfo flow = new FlowInfo(source, dice);
            this.AddFlowInfo(flow);
            return flow;
        }

		public FlowInfo AddUseHeroicFeatFlowInfo(BaseModel source, HeroicFeat feat)
        {
            FlowInfo flow = new FlowInfo(source, feat);
            this.AddFlowInfo(flow);
            return flow;
        }

		public FlowInfo AddChangeStateFlowInfo(BaseModel source, State fromState, State toState)
		{
			FlowInfo flow = new FlowInfo(source, fromState, toState);
			this.AddFlowInfo(flow);
			return flow;
		}

		public FlowInfo AddUsePotionFlowInfo(BaseModel source, Potion potion)
        {
			FlowInfo flow = new FlowInfo(source, potion);
			this.AddFlowInfo(flow);
			return flow;
        }

        public FlowInfo AddUseSkillFlowInfo(BaseModel source, Skill skill)
        {
			FlowInfo flow = new FlowInfo(source, skill);
			this.AddFlowInfo(flow);
			return flow;
        }

        /// <summary>
        /// The first flow becomes the root, and every later flow goes to the root's
        /// AddChildFlowInfo.
        /// </summary>
        public void AddFlowInfo(FlowInfo flow)
        {
			if ( this.RootFlowInfo == null )
			{
				this.RootFlowInfo = flow;
			}
			else
			{
                this.RootFlowInfo.AddChildFlowInfo(flow);
			}
        }

		public void RemoveFlowInfo(FlowInfo flow)
		{
			if ( flow != null && this.RootFlowInfo != null )
			{
				if ( this.RootFlowInfo == flow )
				{
                    // Removing the root discards the whole tree, and the next added flow becomes
                    // the new root.
                    this.RootFlowInfo = null;
				}
				else
				{
                    this.RootFlowInfo.RemoveChildFlowInfo(flow);
				}
			}
		}
        #endregion

		public void IncreaseTurnIndex()
		{
            this.CurrentTurnIndex += 1;
		}

		/// <summary>
		/// The round index is null until the first call, which makes it 1; the turn index starts at
		/// 0 instead.
		/// </summary>
		public void IncreaseRoundIndex()
		{
            if (!CurrentRoundIndex.HasValue)
            {
                CurrentRoundIndex = 0;
            }

            CurrentRoundIndex = CurrentRoundIndex + 1;
		}
    }
}

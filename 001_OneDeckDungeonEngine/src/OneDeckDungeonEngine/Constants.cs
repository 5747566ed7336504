/*
 * Holds the engine's fixed rules data: model versions, hero and level limits, the canonical
 * identifiers of dungeons, heroes, potions and encounter cards, card and dice counts, checkmark
 * awards, and a table of next-state constants. The combined identifier properties build their
 * sequences from the per-expansion arrays with Union, so they are rebuilt on each read and never
 * hold duplicates. The StateAfter constants describe the flow of play: a floor starts, each turn
 * moves on to choosing a dungeon option, and a boss round runs StartOfRound, GatherDice, RollDice,
 * UseSkillsPlaceDice and SufferConsequences, with EndOfRound leading back to StartOfRound.
 */
namespace Handelabra.OneDeckDungeon.Engine
{
	using System.Collections.Generic;
	using System.Linq;

	public static class Constants
	{
		public const int CurrentModelVersion = 1;

		public const int CurrentAchievementSupportVersion = 1;

		public const int MinimumNumberOfHeroes = 1;

		public const int MaximumNumberOfHeroes = 2;

		/// <summary>
		/// Read lazily by CanonicalDungeonIdentifiers, so the order here is the order that property
		/// yields first.
		/// </summary>
		public static string [] CanonicalDungeonIdentifiersBaseGame = new string []
		{
			"DragonsCave",
			"HydrasReef",
			"LichsTomb",
			"MinotaursMaze",
			"YetisCavern"
		};

		/// <summary>
		/// These two dungeons sit outside the two five-dungeon arrays; CanonicalDungeonIdentifiers
		/// appends them last, PhoenixsDenDungeonIdentifier before CinderPlainsIdentifier.
		/// </summary>
		public static string PhoenixsDenDungeonIdentifier = "PhoenixsDen";

		public static string CinderPlainsIdentifier = "CinderPlains";

		public static string [] CanonicalDungeonIdentifiersForestOfShadows = new string []
		{
			"LairOfIndrax",
			"RealmOfVenom",
			"SmolderingRuins",
			"TheMudlands",
			"TheVileRoots"
		};

		public static IEnumerable<string> CanonicalDungeonIdentifiers
		{
			get
			{
				// Union is deferred and keeps first-seen order while dropping duplicates: the five
				// base-game dungeons, then the five Forest of Shadows dungeons, then the two
				// single entries, 12 identifiers in all.
				return CanonicalDungeonIdentifiersBaseGame
					.Union(CanonicalDungeonIdentifiersForestOfShadows)
					.Union(new string[] { PhoenixsDenDungeonIdentifier })
					.Union(new string[] { CinderPlainsIdentifier });
			}
		}

		public static string [] CanonicalHeroIdentifiersBaseGame = new string []
		{
			"Archer",
			"Mage",
			"Paladin",
			"Rogue",
			"Warrior"
		};

		/// <summary>
		/// Holds only the healing identifier, and InitialCurePotionIdentifier is not listed.
		/// Referring to a const that is declared further down is allowed because consts are
		/// compile-time values.
		/// </summary>
		public static string [] CanonicalInitialPotionIdentifiers = new string []
		{
			InitialHealingPotionIdentifier
		};

		public static string [] CanonicalHeroIdentifiersForestOfShadows = new string []
		{
			"Alchemist",
			"Druid",
			"Hunter",
			"Slayer",
			"Warden"
		};

		public static string CalianaHeroIdentifier = "Caliana";

		public static string FanaticHeroIdentifier = "Fanatic";

		public static string WitchHeroIdentifier = "Witch";

		public static IEnumerable<string> CanonicalHeroIdentifiers
		{
			get
			{
				// Follows the same pattern as the dungeons: 5 + 5, plus Caliana, Fanatic and
				// Witch, gives 13 distinct identifiers.
				return CanonicalHeroIdentifiersBaseGame
					.Union(CanonicalHeroIdentifiersForestOfShadows)
					.Union(new string[] { CalianaHeroIdentifier })
					.Union(new string[] { FanaticHeroIdentifier })
					.Union(new string[] { WitchHeroIdentifier });
			}
		}

		public const string InitialHealingPotionIdentifier = "Healing";

		public const string InitialCurePotionIdentifier = "Cure";

		public const int NumberOfPotionTokensAtStartOfGame = 1;

		public const int MaximumNumberOfPoisonTokens = 8;

		public const int MaximumNumberOfPotionTokens = 6;

		/// <summary>
		/// Hero levels run inclusively from 1 to 4.
		/// </summary>
		public const int MinimumHeroLevelNumber = 1;

		public const int MaximumHeroLevelNumber = 4;

		/// <summary>
		/// Lists 44 identifiers, matching NumberOfEncounterCardsInGame; each name prefix appears
		/// exactly twice.
		/// </summary>
		public static string [] CanonicalEncounterIdentifiersBaseGame = new string []
		{
			"ArrowWallDodge",
			"ArrowWallMana",
			"BanditBackstab",
			"BanditCleave",
			"BearTrapsInvisibility",
			"BearTrapsMana",
			"BeetleAccuracy",
			"BeetleCrushingBlow",
			"BoulderCriticalStrikes",
			"BoulderValor",
			"CaveInCrushingBlow",
			"CaveInFlameweave",
			"FireElementalConsistency",
			"FireElementalManaFountain",
			"FlameStatuesBackstab",
			"FlameStatuesHaste",
			"ForceWallCrushingFist",
			"ForceWallPoison",
			"GloopingOozeArmorCrush",
			"GloopingOozeHeroism",
			"GoblinDodge",
			"GoblinShimmerblast",
			"IceElementalLuckyFamiliar",
			"IceElementalFlurry",
			"LockedDoorAccuracy",
			"LockedDoorShimmerblast",
			"OgreBruteForce",
			"OgreChaoticAura",
			"PhantomSteadyHands",
			"PhantomTripleStrike",
			"PitOfSpikesArmorCrush",
			"PitOfSpikesDexterity",
			"PlagueRatFlameweave",
			"PlagueRatPersistence",
			"RunePuzzlePersistence",
			"RunePuzzleClarity",
			"ShadowHeroism",
			"ShadowStaticBurst",
			"SkeletonClarity",
			"SkeletonInvisibility",
			"SpikedLogCleave",
			"SpikedLogStaticBurst",
			"WraithDexterity",
			"WraithHaste"
		};

		/// <summary>
		/// Also has 44 entries, so this array and the base-game array each match
		/// NumberOfEncounterCardsInGame on their own.
		/// </summary>
		public static string [] CanonicalEncounterIdentifiersForestOfShadows = new string []
		{
			"BrambleFieldBalancedAttack",
			"BrambleFieldPiercing",
			"DireBoarExploitWeakness",
			"DireBoarSpark",
			"EyeshroomExploitWeakness",
			"EyeshroomFireball",
			"GiantSpiderPulverize",
			"GiantSpiderStoneskin",
			"GreatSpiritForestBlessing",
			"GreatSpiritForestBlessingLeaf",
			"GnollAdept",
			"GnollBrawn",
			"GublinBarrage",
			"GublinBlitz",
			"MossGolemAwareness",
			"MossGolemDevastate",
			"PantherCharmedPanther",
			"PantherCharmedPantherLeaf",
			"PoisonCloudFinesse",
			"PoisonCloudSpark",
			"RazorbarkFlamewalk",
			"RazorbarkFocusedPlan",
			"RockWyrmFeint",
			"RockWyrmImmunity",
			"RopeBridgeBarrage",
			"RopeBridgeLuck",
			"RuneCircleSwiftnessAura",
			"RuneCircleSwiftnessAuraLeaf",
			"ShadowstalkerFollowup",
			"ShadowstalkerTransmute",
			"SharpCliffsCleverSmash",
			"SharpCliffsExploit",
			"SpikalonFinesse",
			"SpikalonPreciseBlow",
			"ThornspitterFireball",
			"ThornspitterPreciseBlow",
			"TricksterBlitz",
			"TricksterBrawn",
			"VineTrapBalancedAttack",
			"VineTrapLuck",
			"VortexStoneInvulnerabilityAgility",
			"VortexStoneInvulnerabilityStrength",
			"WispAdept",
			"WispPiercing"
		};

		public static IEnumerable<string> CanonicalEncounterIdentifiers
		{
			get
			{
				// No single entries are appended here; the result has 88 identifiers because no
				// name occurs in both arrays.
				return CanonicalEncounterIdentifiersBaseGame
					.Union(CanonicalEncounterIdentifiersForestOfShadows);
			}
		}

		public const int MaximumNumberOfDoors = 4;

		/// <summary>
		/// Matches the StairsCardBody text: on the third token, one token moves to a hero and the
		/// other two are removed.
		/// </summary>
		public const int NumberOfStairsTokensToCauseOneWound = 3;

		/// <summary>
		/// Has the same value as LastDungeonFloorNumber.
		/// </summary>
		public const int MaximumDungeonFloorsBeforeBoss = 3;

		public const int NumberOfFoeCardsInGame = 24;

		public const int NumberOfPerilCardsInGame = 20;

		/// <summary>
		/// Evaluates to 24 + 20 = 44, the same as NumberOfEncounterCardsInGame, which is written as
		/// a separate literal.
		/// </summary>
		public const int NumberOfFoeAndPerilCardsInGame = NumberOfFoeCardsInGame + NumberOfPerilCardsInGame;

		public const int NumberOfEncounterCardsInGame = 44;

		public const int MinimumEncounterCardExperiencePoints = 2;

		public const string StairsCardIdentifier = "StairsCard";

		public const string StairsCardBody = "While visible, place a damage token here for each time spent. Each time there are three tokens here, place one on a hero and remove the other two. At the end of any turn, the heroes may Descend. If this card is revealed while spending time to start a turn, the heroes may Descend immediately.";

		public const int FirstDungeonFloorNumber = 1;

		public const int LastDungeonFloorNumber = 3;

		/// <summary>
		/// Each StateAfter constant names the state that follows the one in its name. The game
		/// begins at StartOfFloor, which leads to StartOfTurn.
		/// </summary>
		public const StateType FirstStateOfTheGame = StateType.StartOfFloor;

		public const StateType StateAfterStartOfFloor = StateType.StartOfTurn;

        public const StateType StateAfterStartOfTurn = StateType.ChooseDungeonOption;

        public const StateType StateAfterExplore = StateType.EndOfTurn;

        /// <summary>
        /// The Forest of Shadows flow inserts ResistPoison between Explore and EndOfTurn, and
        /// StateAfterResistPoison then leads to EndOfTurn.
        /// </summary>
        public const StateType StateAfterExploreForestOfShadows = StateType.ResistPoison;

        public const StateType StateAfterResistPoison = StateType.EndOfTurn;

		public const StateType StateAfterBeforeEncounter = StateType.StartOfEncounter;

		public const StateType StateAfterDescend = StateType.StartOfFloor;

		public const StateType StateAfterChoosePerilOption = StateType.PerilPayment;

		public const StateType StateAfterPerilPayment = StateType.UseHeroicFeat;

		public const StateType StateAfterStartOfBoss = StateType.StartOfRound;

		public const StateType StateAfterStartOfRound = StateType.GatherDice;

		/// <summary>
		/// In the Forest of Shadows flow the boss round likewise gains a ResistPoison step right
		/// after StartOfRound.
		/// </summary>
		public const StateType StateAfterStartOfRoundForestOfShadows = StateType.ResistPoison;

		public const StateType StateAfterGatherDice = StateType.RollDice;

		public const StateType StateAfterRollDice = StateType.UseSkillsPlaceDice;

		public const StateType StateAfterUseSkillsPlaceDice = StateType.SufferConsequences;

		public const StateType StateAfterStrikeTheBoss = StateType.EndOfRound;

		/// <summary>
		/// Closes the boss loop: a new round starts after each end of round.
		/// </summary>
		public const StateType StateAfterEndOfRound = StateType.StartOfRound;

		public const StateType StateAfterClaimLoot = StateType.EndOfEncounter;

		public const StateType StateAfterEndOfEncounter = StateType.EndOfTurn;

		/// <summary>
		/// Closes the turn loop; StateAfterDescend sends play back to StartOfFloor instead.
		/// </summary>
		public const StateType StateAfterEndOfTurn = StateType.StartOfTurn;

		public const int NumberOfStatesInGame = 20;

		public const int NumberOfDieSides = 6;
		
		public const int NumberOfHeroicDiceInGame = 6;

		public const int NumberOfNonHeroicDiceInGame = 8;

		public const int NumberOfDiceInTheGame = 30;

		public const int NumberOfDiceRequiredToConvertToHeroicDie = 2;

		public const int MinimumDieValue = 1;

		public const int MaximumDieValue = 6;

		public const int MinimumBoxValue = 1;

		/// <summary>
		/// Tied to MaximumDieValue, so a box that holds one die takes values from 1 to 6, like a
		/// die face.
		/// </summary>
		public const int MaximumBoxValueForNonMultiBox = MaximumDieValue;

		public const int SmallChallengeBoxDiceCapacity = 1;

		public const int NumberOfCheckmarksEarnedPerCompletedFloor = 1;

		public const int NumberOfCheckmarksEarnedPerLevelUp = 1;

		public const int NumberOfCheckmarksEarnedFromDefeatingBoss = 3;

		/// <summary>
		/// The difficulty awards rise by one per step, from 0 for novice to 3 for fearless.
		/// </summary>
		public const int NumberOfCheckmarksEarnedFromDifficultyNovice = 0;

		public const int NumberOfCheckmarksEarnedFromDifficultyStandard = 1;

		public const int NumberOfCheckmarksEarnedFromDifficultyVeteran = 2;

		public const int NumberOfCheckmarksEarnedFromDifficultyFearless = 3;

		public const int NumberOfDungeonsInBaseGame = 5;

		public const string BaseGameExpansionIdentifier = "BaseGame";

		public const string ForestOfShadowsExpansionIdentifier = "ForestOfShadows";

		public const string MasterChecklistIdentifier = "BaseGameChecklist";
	}
}

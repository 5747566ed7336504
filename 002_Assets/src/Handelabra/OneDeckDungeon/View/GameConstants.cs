/*
 * Holds the view layer's shared settings in one static class: identifier lists for heroes,
 * dungeons, potions and skills, color tables, file name parts, audio cue names, preference keys
 * with their defaults, display strings and store identifiers. Most members are fixed values, but
 * the animation durations are computed on every read. Each one passes a base time through
 * GetAnimationDuration, which divides it by AnimationSpeedFactor, and that factor maps the stored
 * animation speed preference through a curve built on first use. Only the curve is kept between
 * reads, so a change to the speed preference applies to the next duration read. The hint key
 * helpers build per-hero preference keys from a hero identifier.
 */
using Handelabra.OneDeckDungeon.Engine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
	public static class GameConstants
	{
		#region Contexts
		/// <summary>
		/// Core set of five hero identifiers; each of them also appears in AvailableHeroes.
		/// </summary>
		public static string[] CoreGameHeroes = new string[] { "Archer", "Mage", "Paladin", "Rogue", "Warrior" };
		public static string[] ForestOfShadowsHeroes = new string[] { "Alchemist", "Druid", "Hunter", "Slayer", "Warden" };
		/// <summary>
		/// Full hero list: the five core names, then three names that each have their own entry in
		/// SteamProductIDs, then the five Forest of Shadows names, which share the single
		/// ForestOfShadows product entry rather than having one each.
		/// </summary>
		public static string[] AvailableHeroes = new string[] { "Archer", "Mage", "Paladin", "Rogue", "Warrior", "Caliana", "Fanatic", "Witch", "Alchemist", "Druid", "Hunter", "Slayer", "Warden" };
		public static string[] CoreGameDungeons = new string[] { "DragonsCave", "HydrasReef", "LichsTomb", "MinotaursMaze", "YetisCavern" };
		public static string[] ForestOfShadowsDungeons = new string[] { "LairOfIndrax", "TheMudlands", "RealmOfVenom", "SmolderingRuins", "TheVileRoots" };
		/// <summary>
		/// Dungeons follow the same shape: the core five, then PhoenixsDen and CinderPlains (each a
		/// key in SteamProductIDs), then the Forest of Shadows five.
		/// </summary>
		public static string[] AvailableDungeons = new string[] { "DragonsCave", "HydrasReef", "LichsTomb", "MinotaursMaze", "YetisCavern",
			"PhoenixsDen" , "CinderPlains", "LairOfIndrax", "TheMudlands", "RealmOfVenom", "SmolderingRuins", "TheVileRoots" };
		public static string[] CoreGamePotions = new string[] { "Healing" };
		/// <summary>
		/// Healing is the only core potion; this list adds Cure and shares no name with
		/// AvailableBasicPotions.
		/// </summary>
		public static string[] AvailablePotions = new string[] { "Healing", "Cure" };
		public static string[] AvailableBasicPotions = new string[] { "Aid", "Antidote", "Fortune", "Rewind" };
		public static string[] CoreGameDeckTypes = new string[] { "BaseGame" };
		public static string[] CoreGameFocuses = new string[] { "Basic", "Healing", "Combat", "Dungeon" };
		public static string[] CoreGameBasicSkills = new string[] { "ForceBolt", "Precision", "TrueStrike", "Ingenuity" };
		public const string DefaultChecklist = "BaseGameChecklist";
		#endregion Contexts

		#region Colors
		/// <summary>
		/// Only the Magic, Agility and Strength die types have an entry; indexing with a DieType
		/// that has no entry throws KeyNotFoundException, so such callers need TryGetValue or
		/// ContainsKey. The colors are parsed from hex text once, when the class is first
		/// initialized.
		/// </summary>
		public static Dictionary<DieType, Color> BoxHighlightColors = new Dictionary<DieType, Color>
		{
			{ DieType.Magic, HexColor.HexToRGB("d7006a") },
			{ DieType.Agility, HexColor.HexToRGB("0067ff") },
			{ DieType.Strength, HexColor.HexToRGB("ffae00") },
		};

		/// <summary>
		/// One color for each of the four listed DungeonDifficulty values; the same lookup rule as
		/// BoxHighlightColors applies.
		/// </summary>
		public static Dictionary<DungeonDifficulty, Color> DungeonDifficultyColors = new Dictionary<DungeonDifficulty, Color>
		{
			{ DungeonDifficulty.Easy, HexColor.HexToRGB("22411d") },
			{ DungeonDifficulty.Medium, HexColor.HexToRGB("825321") },
			{ DungeonDifficulty.Hard, HexColor.HexToRGB("481211") },
			{ DungeonDifficulty.VeryHard, HexColor.HexToRGB("301230") },
		};
		#endregion Colors

		#region Colored Dice
		/// <summary>
		/// Colors for Dice that do not match their mechanical type.
		/// </summary>
		public static Color NormalDieMeshColor = Color.white;
		public static Color ArmorBoxOnlyDieMeshColor = HexColor.HexToRGB("33D64C");
		public static Color ManaOnlyDieMeshColor = HexColor.HexToRGB("52A6EF");
		#endregion Colored Dice

		#region File names
		/// <summary>
		/// File name parts: the prefixes and SaveGameSuffix are pieces to be joined with other
		/// text, while LogFilename and LogCopyFilename are complete names that already carry an
		/// extension.
		/// </summary>
		public const string SaveGameFilenamePrefix = "save-";
		public const string EndGameFilenamePrefix = "EndGame-";
		public const string EndSoloCampaignFilenamePrefix = "EndSoloCampaign-";
		public const string ChecklistFilenamePrefix = "checklist-";
		public const string LogFilename = "log.txt";
		public const string LogCopyFilename = "log-copy.txt";
		public const string SaveGameSuffix = ".dat";
		public const string ContinueFilename = "ContinueGame";
		public const string FeedbackFilenamePrefix = "Feedback";
		public const string SoloCampaignFilename = "SoloCampaign";
		public const string UndoFilenamePrefix = "Undo";
		#endregion File names

		#region Animation

		/// <summary>
		/// A plain scale value, not a duration, so it is const and ignores the animation speed
		/// preference.
		/// </summary>
		public const float EffectSourceBounceScale = 1.2f;
		/// <summary>
		/// Each duration below is a base time at normal speed, recomputed on every read. At the
		/// default preference of 0.5 the factor is 1 and FadeDuration returns 0.3; at a preference
		/// of 1 the factor is 4 and it returns 0.075.
		/// </summary>
		public static float FadeDuration { get { return GetAnimationDuration(0.3f); } }
		public static float DiceMoveDuration { get { return GetAnimationDuration(0.2f); } }
		public static float DiceRotateDuration { get { return GetAnimationDuration(0.3f); } }
		public static float DiceArrangeDuration { get { return GetAnimationDuration(0.15f); } }
		public static float PanelSizeChangeDuration { get { return GetAnimationDuration(0.4f); } }
		public static float DescendAnimationDuration { get { return GetAnimationDuration(2f); } }
		public static float DragDropMoveDuration { get { return GetAnimationDuration(0.1f); } }
		public static float CardZoomDuration { get { return GetAnimationDuration(0.3f); } }
		public static float CardFlipDuration { get { return GetAnimationDuration(0.6f); } }
		/// <summary>
		/// The smallest base time here; at the slowest factor of 0.5 it doubles to 0.14.
		/// </summary>
		public static float ShuffleAnimationDuration { get { return GetAnimationDuration(0.07f); } }
		public static float AddDieDuration { get { return GetAnimationDuration(1.0f); } }
		/// <summary>
		/// Delays and intervals are scaled the same way as durations, so they keep the same ratio
		/// to the durations they sit beside.
		/// </summary>
		public static float AddDieDelay { get { return GetAnimationDuration(0.1f); } }
		public static float LootMoveDuration { get { return GetAnimationDuration(0.5f); } }
		public static float ControlBounceDuration { get { return GetAnimationDuration(0.3f); } }
		public static float DamageIconMoveDuration { get { return GetAnimationDuration(1.0f); } }
		public static float DamageIconMoveInterval { get { return GetAnimationDuration(0.1f); } }
		public static float TimeIconMoveDuration { get { return GetAnimationDuration(1.0f); } }
		public static float TimeIconMoveInterval { get { return GetAnimationDuration(0.1f); } }
		public static float XPIconMoveDuration { get { return GetAnimationDuration(1.0f); } }
		public static float XPIconMoveInterval { get { return GetAnimationDuration(0.1f); } }
		public static float PotionIconMoveDuration { get { return GetAnimationDuration(0.7f); } }
		/// <summary>
		/// Returns a fixed 0.2 without calling GetAnimationDuration, so the speed preference never
		/// changes it.
		/// </summary>
		public static float DieSnapDuration { get { return 0.2f; } }
		public static float StartOfTurnPanelMoveDuration { get { return GetAnimationDuration(0.3f); } }
		public static float StartOfTurnPanelPauseDuration { get { return GetAnimationDuration(0.7f); } }
		public static float StartOfTurnIconSwitchDuration { get { return GetAnimationDuration(0.4f); } }
		public static float DoorIconMoveDuration { get { return GetAnimationDuration(1.0f); } }
		public static float DoorIconMoveInterval { get { return GetAnimationDuration(0.1f); } }
		public static float HourglassDurationPerAdvance { get { return GetAnimationDuration(0.25f); } }
		public static float HourglassRotateDuration { get { return GetAnimationDuration(0.25f); } }
		public static float OpenDoorImageMoveDuration { get { return GetAnimationDuration(1.0f); } }
		public static float OpenDoorHoldImageDuration { get { return GetAnimationDuration(1.0f); } }

		/// <summary>
		/// Turns a base time into the one to use now by dividing by AnimationSpeedFactor: a factor
		/// above 1 shortens the time, and a factor below 1 lengthens it. Example: a base of 1.0
		/// with the preference at 0 gives a factor of 0.5 and a result of 2.0.
		/// </summary>
		public static float GetAnimationDuration(float canonicalDuration)
		{
			return canonicalDuration / AnimationSpeedFactor;
		}

		/// <summary>
		/// Built lazily on the first read of AnimationSpeedFactor and reused after that; null until
		/// then.
		/// </summary>
		private static AnimationCurve AnimationSpeedCurve;
		private const float MinimumAnimationSpeedFactor = 0.5f;
		private const float MaximumAnimationSpeedFactor = 4f;
		/// <summary>
		/// Multiplies the curve result; at 1 it leaves every factor unchanged, while a smaller
		/// value would lengthen every scaled duration.
		/// </summary>
		private const float SuperSlowMotionFactor = 1f;
		/// <summary>
		/// Maps the stored speed preference, which runs from 0 to 1, to the divisor that
		/// GetAnimationDuration applies to durations.
		/// </summary>
		public static float AnimationSpeedFactor
		{
			get
			{
				// Keys: a preference of 0 gives 0.5, 0.5 gives 1 and 1 gives 4, so the default
				// preference keeps base times unchanged and the top end runs four times as fast.
				if (AnimationSpeedCurve == null)
				{
					AnimationSpeedCurve = new AnimationCurve();
					AnimationSpeedCurve.AddKey(0f, MinimumAnimationSpeedFactor);
					AnimationSpeedCurve.AddKey(0.5f, 1f);
					AnimationSpeedCurve.AddKey(1f, MaximumAnimationSpeedFactor);
					// Smooths the tangents of the middle key (index 1) so the curve passes through
					// it without a corner; index 1 exists only because the three keys are added
					// first.
					AnimationSpeedCurve.SmoothTangents(1, 1f);
				}

				// Read on every access, with 0.5 as the fallback when nothing is stored; that
				// fallback evaluates to a factor of 1.
				var point = PlayerPrefsX.GetFloat(AnimationSpeedKey, AnimationSpeedDefaultValue);
				var value = AnimationSpeedCurve.Evaluate(point) * SuperSlowMotionFactor;
				return value;
			}
		}

		/// <summary>
		/// True only when the stored preference is at least 1, the same point where
		/// AnimationSpeedFactor reaches 4. It reads the preference directly rather than the factor,
		/// so it does not depend on the curve.
		/// </summary>
		public static bool UseInstantAnimations
		{
			get
			{
				var point = PlayerPrefsX.GetFloat(AnimationSpeedKey, AnimationSpeedDefaultValue);
				return point >= 1f;
			}
		}

		public const string ExploreAnimationScene = "ExploreAnimation";
		public const string OpenDoorFoeAnimationScene = "OpenDoorFoeAnimation";
		public const string OpenDoorPerilAnimationScene = "OpenDoorPerilAnimation";
		public const string OpenDoorForestOfShadowsSceneSuffix = "FoS";
		/// <summary>
		/// Plain consts, so these times are not affected by the animation speed preference.
		/// </summary>
		public const float NotificationDuration = 3f;
		public const float TooltipShowDelay = 0.5f;
		public const float TooltipHideDelay = 2f;
		#endregion Animation

		#region Audio
		public const string MusicCategory = "Music";
		public const string EffectsCategory = "Effects";
		public const float MusicFadeOutTime = 2f;
		public const float MusicDuckVolume = 0.5f;
		public const string LootEffect = "Loot";
		public const string RemoveDieEffect = "RemoveDie";
		public const string PlaceDieEffect = "PlaceDie";
		public const string FireCracklingEffect = "FireCrackling";
		public const string PointerEnterEffect = "PointerEnter";
		public const string PointerDownEffect = "PointerDown";
		public const string TutorialPopupEffect = "TutorialPopup";
		public const string DoorOpenEffect = "DoorOpen";
		public const string DoorOpenShortEffect = "DoorOpenShort";
		public const string FootstepsEffect = "Footsteps";
		public const string FootstepsForestOfShadowsEffect = "Footsteps-ForestOfShadows";
		public const string StartOfTurnArriveEffect = "StartOfTurnArrive";
		public const string StartOfTurnLeaveEffect = "StartOfTurnLeave";
		public const string TorchWaveEffect = "TorchWave";
		public const string TorchWaveFastEffect = "TorchWaveFast";
		public const string TorchWaveFasterEffect = "TorchWaveFaster";
		public const string TorchWaveSlowEffect = "TorchWaveSlow";
		public const string SandSmall = "SandSmall";
		public const string SandMedium = "SandMedium";
		public const string SandLarge = "SandLarge";
		public const string GatherDice = "GatherDice";
		public const string PickupDie = "PickupDie";
		public const string UsePotionBeforeEffect = "UsePotionBefore";
		public const string UsePotionAfterEffect = "UsePotionAfter";
		public const string DoorAddedEffect = "DoorAdded";
		public const string DieAlignEffect = "DieAlign";
		public const string ShowFullCardEffect = "ShowFullCard";
		public const string HideBlockingImageEffect = "HideBlockingImage";
		public const string Flee1PEffect = "Flee1P";
		public const string Flee2PEffect = "Flee2P";
		public const string DiscardDiceEffect = "DiscardDice";
		public const string MovePieceEffect = "MovePiece";
		public const string TransitionEnterRoomEffect = "Transition-EnterRoom";
		public const string TransitionLeaveRoomEffect = "Transition-LeaveRoom";
		public const string DescendEffect = "Descend";
		public const string StrikeBossEffect = "StrikeBoss";
		/// <summary>
		/// Names ending in a hyphen, such as this one and ChallengeEffectPrefix, need more text
		/// appended to form a full cue name; the other effect names are complete as they stand.
		/// </summary>
		public const string LevelUpEffectPrefix = "LevelUp-";
		public const string EndEncounterEffect = "EndEncounter";
		public const string EndEncounterPerfectEffect = "EndEncounterPerfect";
		public const string ChallengeEffectPrefix = "Challenge-";
		public const string UseSkillEffect = "UseSkill";
		public const string ReplaceSkillEffect = "ReplaceSkill";
		public const string ExileDieEffect = "ExileDie";

		public const string MainMenuMusic = "MainMenu";
		/// <summary>
		/// Music names are built from parts: these two suffixes begin with a hyphen, and
		/// EndGameMusicPrefix ends with one.
		/// </summary>
		public const string EncounterMusicSuffix = "-Encounter";
		public const string HallwayMusicSuffix = "-Hallway";
		public const string EndGameMusicPrefix = "EndGame-";
		public const string BossBattleMusic = "BossBattle";
		public const string BossBattleForestOfShadowsMusic = "BossBattle-ForestOfShadows";
		#endregion Audio

		#region Preferences
		/// <summary>
		/// Preference keys are paired with a DefaultValue member where a default is given; keys
		/// without one leave the fallback to whoever reads them.
		/// </summary>
		public const string DungeonSortingKey = "DungeonSorting";
		/// <summary>
		/// Both sorting defaults are ReleaseDate, the first CardSorting member.
		/// </summary>
		public static CardSorting DungeonSortingDefaultValue = CardSorting.ReleaseDate;
		public const string HeroSortingKey = "HeroSorting";
		public static CardSorting HeroSortingDefaultValue = CardSorting.ReleaseDate;
		public static string ScreenResolutionWidthKey = "ScreenResolutionWidth";
		public static string ScreenResolutionHeightKey = "ScreenResolutionHeight";
		public const string TrelloUserNameKey = "TrelloUserName";
		public const string MusicVolumeKey = "MusicVolume";
		public const float MusicVolumeDefaultValue = 1.0f;
		public const string EffectsVolumeKey = "EffectsVolume";
		public const float EffectsVolumeDefaultValue = 1.0f;
		public const string EnableHintsKey = "EnableHints";
		public const string ShowNewGameHintKey = "ShowNewGameHint";
		public const string HintStateKey = "HintState";
		public const string PreventHintPopupKey = "PreventHintPopup";
		public const string CompletedTutorialKey = "CompletedTutorial";
		public const string DifficultyLevelKey = "DifficultyLevel";
		/// <summary>
		/// Defaults to Novice, whose description grants the most starting help of the four levels.
		/// </summary>
		public const Difficulty DifficultyLevelDefaultValue = Difficulty.Novice;
		/// <summary>
		/// All three Difficulty tables have entries for the same four values, so a lookup with any
		/// of those four succeeds in each table.
		/// </summary>
		public static Dictionary<Difficulty, string> DifficultyNames = new Dictionary<Difficulty, string>()
		{
			{ Difficulty.Novice, "Novice" },
			{ Difficulty.Standard, "Standard" },
			{ Difficulty.Veteran, "Veteran" },
			{ Difficulty.Fearless, "Fearless" },
		};
		public static Dictionary<Difficulty, string> DifficultyDescriptions = new Dictionary<Difficulty, string>()
		{
			{ Difficulty.Novice, "Start at XP Level 2 and an additional potion token." },
			{ Difficulty.Standard, "Start with 1 random card as XP." },
			{ Difficulty.Veteran, "Regular game rules." },
			{ Difficulty.Fearless, "Start with no potion tokens."},
		};
		/// <summary>
		/// Each suffix starts with a space so it can be appended straight after a description;
		/// Novice maps to an empty string, and the extra check-marks rise from 1 to 3 across the
		/// harder levels.
		/// </summary>
		public static Dictionary<Difficulty, string> DifficultyProgressionSuffixes = new Dictionary<Difficulty, string>()
		{
			{ Difficulty.Novice, string.Empty },
			{ Difficulty.Standard, " Reach the boss to gain 1 extra check-mark." },
			{ Difficulty.Veteran, " Reach the boss to gain 2 extra check-marks." },
			{ Difficulty.Fearless, " Reach the boss to gain 3 extra check-marks."},
		};
		public const string EnableHeroProgressionKey = "EnableHeroProgression";
		public const bool EnableHeroProgressionDefaultValue = true;
		public const string CampaignAllowedKey = "CampaignAllowed";
		public const string ConfirmHeroicFeatKey = "ConfirmHeroicFeat";
		public const bool ConfirmHeroicFeatDefaultValue = true;
		public const string ConfirmFreeSkillKey = "ConfirmFreeSkill";
		/// <summary>
		/// ConfirmFreeSkill is the only confirmation preference that defaults to false.
		/// </summary>
		public const bool ConfirmFreeSkillDefaultValue = false;
		public const string ConfirmPotionKey = "ConfirmPotion";
		public const bool ConfirmPotionDefaultValue = true;
		public const string ConfirmEndEncounterKey = "ConfirmEndEncounter";
		public const bool ConfirmEndEncounterDefaultValue = true;
		public const string AnimationSpeedKey = "AnimationSpeed";
		/// <summary>
		/// The midpoint of the 0 to 1 preference range, which the speed curve maps to a factor of
		/// 1.
		/// </summary>
		public const float AnimationSpeedDefaultValue = 0.5f;
		public const string ShowExploreAnimationKey = "ShowExploreAnimation";
		/// <summary>
		/// These two defaults are read-only properties that return true, unlike the const default
		/// used for the dice roll animation.
		/// </summary>
		public static bool ShowExploreAnimationDefaultValue { get { return true; } }
		public const string ShowOpenDoorAnimationKey = "ShowOpenDoorAnimation";
		public static bool ShowOpenDoorAnimationDefaultValue { get { return true; } }
		public const string ShowDiceRollAnimationKey = "ShowDiceRollAnimation";
		public const bool ShowDiceRollAnimationDefaultValue = true;
		public const string StatisticsHistoryAmountIndexKey = "StatisticsHistoryAmountIndex";
		#endregion Preferences

		#region String Constants
		/// <summary>
		/// Button labels for each selection reason; braced tokens such as {Heroic} and {Health} are
		/// kept as literal text here. Indexing with a reason that has no entry throws.
		/// </summary>
		public static Dictionary<SelectCardsReason, string> SelectHeroButtonTitles = new Dictionary<SelectCardsReason, string>()
		{
			{ SelectCardsReason.HeroToGainItem, "Mine!" },
			{ SelectCardsReason.HeroToGainSkill, "Mine!" },
			{ SelectCardsReason.HeroToGatherDiceFirst, "I'll get dice first!" },
			{ SelectCardsReason.HeroToGetBonusHeroicDie, "I'll roll {Heroic}" },
			{ SelectCardsReason.HeroToGetConvertedHeroicDie, "I'll take {Heroic}" },
			{ SelectCardsReason.HeroToHeal, "Heal me!" },
			{ SelectCardsReason.HeroToRerollDice, "Reroll my dice!" },
			{ SelectCardsReason.HeroToRollDice, "Roll my dice!" },
			{ SelectCardsReason.HeroToUsePotion, "I'll drink {Potion}" },
			{ SelectCardsReason.HeroToTakeExtraDamage, "I'll take extra {Health}" },
			{ SelectCardsReason.HeroToTakeOneDamage, "I'll take {Health}" },
			{ SelectCardsReason.HeroToTakeTwoDamage, "I'll take {Health}{Health}" },
			{ SelectCardsReason.HeroToTakeOnePoison, "I'll take {Poison}" },
			{ SelectCardsReason.HeroToTakeExtraPoison, "I'll take extra {Poison}" },
			{ SelectCardsReason.HeroToRemovePoison, "I'll remove {Poison}" },
			{ SelectCardsReason.ConvertingPoisonToWound, "I'll convert {Poison} to {Health}" },
		};

		/// <summary>
		/// GatherDice and RollDice map to the same label, so the two states read alike on screen.
		/// </summary>
		public static Dictionary<StateType, string> StateTypeNames = new Dictionary<StateType, string>()
		{
			{ StateType.StartOfTurn, "Start of Turn" },
			{ StateType.ChooseDungeonOption, "Exploring" },
			{ StateType.OpenDoor, "Enter a Room" },
			{ StateType.Descend, "Descend or Stay" },
			{ StateType.StartOfEncounter, "Start of Encounter" },
			{ StateType.ChoosePerilOption, "Choose Peril Option" },
			{ StateType.UseHeroicFeat, "Use Heroic Feat" },
			{ StateType.GatherDice, "Gather & Roll Dice" },
			{ StateType.RollDice, "Gather & Roll Dice" },
			{ StateType.UseSkillsPlaceDice, "Use Skills & Place Dice" },
			{ StateType.SufferConsequences, "Suffer Consequences" },
			{ StateType.StartOfRound, "Start of Round" },
			{ StateType.StrikeTheBoss, "Strike the Boss" },
			{ StateType.EndOfRound, "End of Round" },
			{ StateType.ClaimLoot, "Claim Loot" },
			{ StateType.EndOfTurn, "End of Turn" },
			{ StateType.ResistPoison, "Resist Poison" },
		};
		#endregion String Constants

		#region Steam and App-Store Constants
		/// <summary>
		/// The modulus and exponent are kept as two separate Base64 strings and are not parsed
		/// here.
		/// </summary>
		public const string GooglePlay_PublicKey_Modulus_Base64 = "AIqSlNgO5etVtgdvbOR+OcckjJzaOsEMrbEjlOMq/wwnfSdchaMN7f9Ym9y8rQZtTfqDEaHokWCWVvi2VezSynIS45ktY0ZR3QLJI0niXWgKYH04KcoExKr4sz6XiLKOwo2J2ybSZkloZSJ69/d7B6kobutLLkZanqzcHRIaxLZl7GXHdZVJY9emm5743dW95lzkSeZkiHMYRFy577H/RMNYciF+phZ8s7dmVmYX/NL6TG+CgXojPBFfATSp+i+qUf0kLd7sEvrlbvoI9M3gumXsbjsmhh+RRIqVATCWkDilvzAaymnPOKa1KRLMUWpSyNinRaSj+ZhDPrqHhFufXRs=";
		public const string GooglePlay_PublicKey_Exponent_Base64 = "AQAB";
		public static string GoogleStoreURL = "https://play.google.com/store/apps/details?id=GOOGLE_PLAY_APP_ID";
		public static string GoogleMarketURL = "market://details?id=GOOGLE_PLAY_APP_ID";
		public static string AppleStoreURL = "https://itunes.apple.com/us/app/APPLE_APP_SLUG/idAPPLE_APP_ID?ls=1&mt=8";
		public static string AppleStoreID = "APPLE_APP_ID";
		public static string AppleStoreAffiliateToken = "APPLE_AFFILIATE_TOKEN";
		public static string WebsiteURL = "http://studio.example";
		/// <summary>
		/// Numeric identifier for the Steam app; the table below maps content identifiers to their
		/// Steam product identifiers.
		/// </summary>
		public static uint SteamAppID = 770100;
		/// <summary>
		/// Keys are identifiers from the hero and dungeon lists above, plus ForestOfShadows, which
		/// is one key for that whole set rather than one per hero or dungeon. Core content has no
		/// entry.
		/// </summary>
		public static Dictionary<string, string> SteamProductIDs = new Dictionary<string, string>
		{
			{ "PhoenixsDen", "STEAM_DLC_ID_1" },
			{ "Fanatic", "STEAM_DLC_ID_2" },
			{ "Witch", "STEAM_DLC_ID_3" },
			{ "Caliana", "STEAM_DLC_ID_4" },
			{ "CinderPlains", "STEAM_DLC_ID_5" },
			{ "ForestOfShadows", "STEAM_DLC_ID_6" },
		};
		#endregion Steam and App-Store Constants

		#region Hint Keys
		/// <summary>
		/// Builds a per-hero preference key by appending the identifier: "Archer" gives
		/// "ChosenFocus_Archer". A null identifier is formatted as an empty string, giving
		/// "ChosenFocus_".
		/// </summary>
		public static string GetChecklistFocusKey(string heroIdentifier)
		{
			return string.Format("ChosenFocus_{0}", heroIdentifier);
		}

		/// <summary>
		/// Same pattern with a BasicSkill_ prefix, so one hero's focus and skill choices are stored
		/// under different keys.
		/// </summary>
		public static string GetChecklistBasicSkillKey(string heroIdentifier)
		{
			return string.Format("BasicSkill_{0}", heroIdentifier);
		}

		/// <summary>
		/// The campaign variants add a Campaign prefix, so campaign choices are stored apart from
		/// the plain checklist keys for the same hero.
		/// </summary>
		public static string GetCampaignChecklistFocusKey(string heroIdentifier)
		{
			return string.Format("CampaignChosenFocus_{0}", heroIdentifier);
		}

		public static string GetCampaignChecklistBasicSkillKey(string heroIdentifier)
		{
			return string.Format("CampaignBasicSkill_{0}", heroIdentifier);
		}
		#endregion Hint Keys

		/// <summary>
		/// Members take the values 0, 1 and 2 in order, so ReleaseDate is also the enum's default
		/// value.
		/// </summary>
		public enum CardSorting
		{
			ReleaseDate,
			Alphabetical,
			Difficulty,
		}
	}
}

/*
 * Advances the party one level, up to level 4. It removes from the game the experience cards that
 * pay for the level, and carries the remaining experience cards into the new level's pile. It
 * grants that level's potion tokens and records the levels before and after.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Linq;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class LevelUpAction : ExperiencePointsAction
	{
		private List<EncounterCardController> _encounterCardsUsedToLevelUp;

		public IEnumerable<EncounterCardController> EncounterCardsUsedToLevelUp
		{
			get { return _encounterCardsUsedToLevelUp; }
		}

		public LevelController PreviousLevelController { get; private set; }
		public LevelController NextLevelController { get; private set; }

		public LevelUpAction(GameController gameController, Game game, BaseController source)
			:base(gameController, game, source)
		{
			// Captured at construction, before DoAction changes the level, so ToFriendlyString can
			// still name the old level.
			PreviousLevelController = CurrentLevelController;
		}

		public override void DoAction()
		{
			// Level 4 is the cap. A level with no threshold also cannot be left.
			if (CurrentLevelController.LevelNumber < 4 && CurrentLevelController.ExperienceToLevelUp.HasValue) {
				_encounterCardsUsedToLevelUp = DetermineEncounterCardsToUse(CurrentLevelController.ExperienceToLevelUp.Value);
				MoveCards(_encounterCardsUsedToLevelUp.Select((ecc) => ecc), OutOfGame);

				// Carry the remaining experience cards over to the next level.
				IEnumerable<CardController> stuffToMove = CurrentLevelController.ExperienceLocation.CardControllers;
				Game.SetCurrentLevelNumber(Game.CurrentLevelNumber + 1);
				MoveCards(stuffToMove, CurrentLevelController.ExperienceLocation);

				// Uses the new level's token count, since the level number has already been
				// incremented.
				if (GameController.CurrentLevelController.NumberOfPotionTokensGained > 0) {
					AdjustPotionTokens(GameController.CurrentLevelController.NumberOfPotionTokensGained, null);
				}
			} else {
				// At Novice difficulty before the game starts, the max-level warning is
				// suppressed.
				if (Game.Difficulty != Difficulty.Novice || GameController.HasGameStarted){
					Log.Warning("LevelUpAction() was called by " + this.SourceString + ", but the heroes are already at their max level.");
				}
			}

			// Set in both branches. When no level-up happened it equals PreviousLevelController,
			// so the text reports the same level twice.
			NextLevelController = GameController.CurrentLevelController;
		}

		public override string ToFriendlyString()
		{
			return "The party levels up from Level " + PreviousLevelController.LevelNumber + " to Level " + NextLevelController.LevelNumber + "!";
		}
	}
}

/*
 * Drives the in-game tutorial by listening to game activations and actions, looking up matching
 * popups and goal progress in a TutorialDataModel, and passing the results to a TutorialPanel for
 * display. Activations and finished actions are turned into lists of variant tags, and each tag
 * triggers one popup lookup, so one event can queue several popups. Performed actions are mapped
 * to goals; matching active goals are marked accomplished and then replaced by their successor or
 * removed. Goal state is saved to player prefs after progress and whenever a popup is shown. It is
 * restored when hints are enabled, which also creates the data model the handlers depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Boomlagoon.JSON;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class TutorialManager : MonoBehaviour
    {
        public TutorialPanel TutorialPanel;

        public bool AreHintsEnabled { get; private set; }
        
        /// <summary>
        /// Turning hints on rebuilds the data model and restores saved progress; turning them off
        /// only hides the panel. The handlers below read _dataModel, which is created only through
        /// LoadHintState, so hints must be enabled before any of them run.
        /// </summary>
        public void EnableHints(bool enabled)
        {
            AreHintsEnabled = enabled;

            if (enabled)
            {
                LoadHintState();
            }

            TutorialPanel.gameObject.SetActive(enabled);
        }

        public TextAsset TutorialData;

        protected TutorialDataModel _dataModel;

        // The goals that an action of this type accomplishes whenever it is performed.
        protected static readonly Dictionary<Type, TutorialDataModel.Goal> GoalActions = new Dictionary<Type, TutorialDataModel.Goal>
        {
            { typeof(ExploreAction), TutorialDataModel.Goal.Explore },
            { typeof(OpenDoorAction), TutorialDataModel.Goal.OpenDoor },
            { typeof(UseHeroicFeatAction), TutorialDataModel.Goal.UseHeroicFeat },
            { typeof(ConvertDiceToHeroicDieAction), TutorialDataModel.Goal.CreateHeroicDie },
            { typeof(GainSkillAction), TutorialDataModel.Goal.LearnSkill },
            { typeof(GainItemAction), TutorialDataModel.Goal.EquipItem },
            { typeof(IdentifyPotionAction), TutorialDataModel.Goal.IdentifyPotion },
            { typeof(UseSkillAction), TutorialDataModel.Goal.UseSkill },
            { typeof(UsePotionAction), TutorialDataModel.Goal.DrinkPotion },
            { typeof(LevelUpAction), TutorialDataModel.Goal.LevelUp },
            { typeof(DescendAction), TutorialDataModel.Goal.Descend },
            { typeof(RevealDungeonBossAction), TutorialDataModel.Goal.FightBoss },
        };

        /// <summary>
        /// Builds a list of variant tags describing the activation and looks up one popup per tag,
        /// keyed by the activation's class name with no state or action type. For example, one hero
        /// activating an armor box on a dungeon card gives ["armor", "dungeon"] and two lookups;
        /// the same with two heroes adds "2P"; a plain activation with one hero gives [null], the
        /// untagged lookup.
        /// </summary>
        public virtual void HandleActivation(Activation activation)
        {
            var gc = activation.GameController;
            var game = gc.Game;
            TutorialPopup popup = null;
            // Short class name only, without namespace, used as the key the data model matches
            // popups against.
            string typeName = activation.GetType().Name;
            List<string> replacements = new List<string> { };

            if (activation is ChallengeBoxActivation)
            {
                var activ = (activation as ChallengeBoxActivation);
                var box = activ.ChallengeBoxController;

                if (box.IsArmor)
                {
                    replacements.Add("armor");
                }
                if (box.OwnerCardController is DungeonCardController)
                {
                    replacements.Add("dungeon");
                }
                if (box.IsMultiBox)
                {
                    replacements.Add("multi");
                }
            }
            else if (activation is ClaimLootActivation)
            {
                var levelController = gc.CurrentLevelController;
                var activ = (activation as ClaimLootActivation);
                // Tagged only when every hero already holds the maximum number of items.
                if (gc.HeroCardControllers.All(h => gc.HasMaximumNumberOfItems(h)))
                {
                    replacements.Add("itemLimit");
                }
                // Needs both a skill in the reward and every hero at the skill limit.
                if (activ.HasSkillReward && gc.HeroCardControllers.All(h => gc.HasMaximumNumberOfSkills(h)))
                {
                    replacements.Add("skillLimit");
                }
            }
            else if (activation is ConvertDiceToHeroicDieActivation)
            {
                if (gc.CurrentEncounterCardController != null)
                {
                    // The encounter type's enum name becomes the tag.
                    replacements.Add(gc.CurrentEncounterCardController.EncounterType.ToString());
                }
            }
            else if (activation is HeroicFeatActivation)
            {
                var activ = (activation as HeroicFeatActivation);
                replacements.Add(activ.HeroicFeatController.HeroCardController.Identifier);
            }
            else if (activation is SelectCardActivation)
            {
                var activ = (activation as SelectCardActivation);
                replacements.Add(activ.SelectCardReason.ToString());
            }
            else if (activation is SkillActivation)
            {
                var activ = (activation as SkillActivation);
                // Innate skills add no tag; otherwise only the first matching cost kind is used,
                // checked in the order free, magic, dice.
                if (!activ.SkillController.IsInnateSkill)
                {
                    if (activ.SkillController.IsFree)
                    {
                        replacements.Add("free");
                    }
                    else if (activ.SkillController.IsCostMagic)
                    {
                        replacements.Add("magic");
                    }
                    else if (activ.SkillController.CostDieType != null)
                    {
                        replacements.Add("dice");
                    }
                }
            }
            else if (activation is RollDiceActivation)
            {
                var activ = (activation as RollDiceActivation);
                if (activ.DiceToRoll.Any(die => die.DieType == DieType.Poison))
                {
                    replacements.Add("ForestOfShadowsPoison");
                }
            }
            else if (activation is PerilOptionsActivation)
            {
                var activ = (activation as PerilOptionsActivation);
                if (activ.PerilOptionChoices.Any(option => option.LootType != null))
                {
                    replacements.Add("SplitLoot");
                }
            }

            // Two-hero games always add "2P", and then no untagged null lookup is made; with one
            // hero the null entry is added only when nothing else was tagged.
            if (gc.NumberOfHeroes == 2)
            {
                replacements.Add("2P");
            }
            else if (replacements.Count == 0)
            {
                replacements.Add(null);
            }

            // Each tag is looked up separately and every hit is queued, so one activation can
            // produce several popups.
            foreach (string r in replacements)
            {
                popup = _dataModel.GetPopup(null, null, r, typeName);
                if (popup != null)
                {
                    ShowPopupWithReplacements(popup, game);
                }
            }
        }

        /// <summary>
        /// Has no behaviour here; subclasses may override it to react before an action runs.
        /// </summary>
        public virtual void HandleWillPerformGameAction(GameAction action)
        {
        }

        /// <summary>
        /// Collects the goals this performed action satisfies, then advances every active goal
        /// among them.
        /// </summary>
        public virtual void HandleDidPerformGameAction(GameAction action)
        {
            GameController gc = action.GameController;
            List<TutorialDataModel.Goal> goals = new List<TutorialDataModel.Goal> { };

            if (action is MoveDieAction)
            {
                var moveDieAction = (action as MoveDieAction);
                var box = moveDieAction.ToLocationController as ChallengeBoxController;
                // Counts only a placement that leaves the box fully covered; one box can satisfy
                // several goals, for example a dungeon-owned armor box gives both FillDungeonBox
                // and FillArmorBox.
                if (moveDieAction.IsPlacingDieInChallengeBox && box != null && box.IsFullyCovered)
                {
                    if (box.OwnerCardController is DungeonCardController)
                    {
                        goals.Add(TutorialDataModel.Goal.FillDungeonBox);
                    }
                    if (box.IsArmor)
                    {
                        goals.Add(TutorialDataModel.Goal.FillArmorBox);
                    }
                    if (box.IsMultiBox)
                    {
                        goals.Add(TutorialDataModel.Goal.FillMultiBox);
                    }
                }
            }
            else if (action is ChangeStateAction)
            {
                var changeAction = (action as ChangeStateAction);
                // Reaching the ClaimLoot state during an encounter counts it as survived: a foe
                // maps to combat, anything else to a peril.
                if (changeAction.ToStateController.StateType == StateType.ClaimLoot && gc.CurrentEncounterCardController != null)
                {
                    goals.Add(gc.CurrentEncounterCardController.IsFoe ? TutorialDataModel.Goal.SurviveCombat : TutorialDataModel.Goal.SurvivePeril);
                }
            }
            else if (action is GameOverAction)
            {
                if ((action as GameOverAction).EndingResult == EndingResult.WinBossDefeated)
                {
                    goals.Add(TutorialDataModel.Goal.DefeatBoss);
                }
            }
            else if (GoalActions.ContainsKey(action.GetType()))
            {
                // Reached only for actions not handled above; lookup is by exact runtime type, so
                // a subclass of a listed action does not match.
                goals.Add(GoalActions[action.GetType()]);
            }

            // Copied with ToList so the loop runs over a fixed set while ReplaceActiveGoal and
            // RemoveActiveGoal change the active goals.
            var accomplishedGoals = _dataModel.ActiveGoals.Where(g => goals.Contains(g.Identifier)).ToList();
            foreach (var goal in accomplishedGoals)
            {
                Debug.Log("Tutorial goal accomplished: " + goal.Identifier);
                goal.Accomplished = true;
                TutorialPanel.EnqueueAccomplishedGoal(goal);
                // A goal with a successor is swapped for it; one without is dropped from the
                // active list.
                TutorialGoal newGoal = _dataModel.FindNextGoal(goal);
                if (newGoal != null)
                {
                    _dataModel.ReplaceActiveGoal(goal, newGoal);
                }
                else
                {
                    _dataModel.RemoveActiveGoal(goal);
                }
            }

            // Only progress triggers a panel refresh and save; once no active goals remain,
            // tutorial completion is recorded and flushed to player prefs.
            if (accomplishedGoals.Count > 0)
            {
                TutorialPanel.UpdateGoals(_dataModel.ActiveGoals);
                SaveHintState();
                if (!_dataModel.ActiveGoals.Any())
                {
                    PlayerPrefsX.SetBool(GameConstants.CompletedTutorialKey, true);
                    PlayerPrefsX.Save();
                }
            }
        }

        /// <summary>
        /// Looks up popups after an action has finished. State changes are keyed by the target
        /// state with typeName cleared, other actions by their class name with no state, and the
        /// same tag rules as HandleActivation apply.
        /// </summary>
        public virtual void HandleFinishProcessingGameAction(GameAction action)
        {
            
            GameController gc = action.GameController;
            Game game = gc.Game;
            string typeName = action.GetType().Name;
            StateType? stateType = null;
            List<string> replacements = new List<string> { };

            if (action is ChangeStateAction)
            {
                var changeAction = (action as ChangeStateAction);
                stateType = changeAction.ToStateController.StateType;
                if (stateType == StateType.StartOfRound)
                {
                    // The floor number as text, such as "3", selects a floor-specific popup.
                    replacements.Add(gc.Game.DungeonCard.CurrentFloorNumber.ToString());
                }
                if (stateType == StateType.StartOfEncounter && gc.CurrentEncounterCardController != null)
                {
                    replacements.Add(gc.CurrentEncounterCardController.IsFoe ? "combat" : "peril");
                }
                // Tagged when any hero has gained a non-passive skill that cannot be activated
                // right now.
                if (stateType == StateType.UseSkillsPlaceDice &&
                    gc.HeroCardControllers.Any(h => h.GainedSkillControllers
                        .Any(s => !s.IsPassive && !gc.CanBeActivatedNow(s))))
                {
                    replacements.Add("invalidSkill");
                }
                typeName = null;
            }
            else if (action is GameOverAction)
            {
                var goAction = (action as GameOverAction);
                replacements.Add(goAction.EndingResult.ToString());
            }
            else if (action is GatherDiceAction)
            {
                var gatherAction = (action as GatherDiceAction);
                if (gatherAction.DiceGathered.Any(d => d.DieType == DieType.Heroic))
                {
                    replacements.Add("heroic");
                }
            }
            else if (action is TakeDamageAction)
            {
                var damageAction = (action as TakeDamageAction);
                // Two heroes taking at least 2 non-effect damage get "2PSplit", and "2P" is
                // appended below, so 3 such damage gives ["2PSplit", "2P"].
                if (gc.NumberOfHeroes == 2 && damageAction.AmountOfDamage >= 2 && damageAction.TakeDamageReason != TakeDamageReason.Effect)
                {
                    replacements.Add("2PSplit");
                }
            }
            else if (action is UsePotionAction)
            {
                var usePotionAction = (action as UsePotionAction);
                if (usePotionAction.IsBeingUsedAutomatically)
                {
                    replacements.Add("automatic");
                }
            }
            else if (action is OpenDoorAction)
            {
                var openDoorAction = (action as OpenDoorAction);
                // Tagged when any challenge box of the door's challenge has a poison consequence
                // above zero.
                if (openDoorAction.DoorBeingOpened.ChallengeController.ChallengeBoxControllers.Any(box => box.ConsequencePoison > 0))
                {
                    replacements.Add("ForestOfShadowsPoison");
                }
            }
            else if (action is MoveDieAction)
            {
                var moveDieAction = (action as MoveDieAction);
                if (moveDieAction.MoveDieReason == MoveDieReason.ExileDie)
                {
                    replacements.Add("ExileDie");
                }
            }

            if (gc.NumberOfHeroes == 2)
            {
                replacements.Add("2P");
            }
            else if (replacements.Count == 0)
            {
                replacements.Add(null);
            }

            foreach (string r in replacements)
            {
                TutorialPopup popup;
                popup = _dataModel.GetPopup(stateType, typeName, r, null);
                if (popup != null)
                {
                    ShowPopupWithReplacements(popup, game);
                }
            }
        }

        /// <summary>
        /// Hands the popup and its current Text to the panel, which resolves templates into the
        /// popup's Text when queuing it.
        /// </summary>
        protected void ShowPopupWithReplacements(TutorialPopup popup, Game game)
        {
            var text = popup.Text;
            TutorialPanel.EnqueuePopup(popup, text);
        }

        public void SaveHintState()
        {
            // Serialized progress from the data model, stored under the "HintState" key that
            // LoadHintState reads back.
            var saveState = _dataModel.GetSaveState();
            PlayerPrefsX.SetString("HintState", saveState);
        }

        public void LoadHintState()
        {
            // Rebuilt from the tutorial JSON each time, so in-memory progress is replaced by
            // whatever was saved.
            _dataModel = new TutorialDataModel(TutorialData.text);
            var saveState = PlayerPrefsX.GetString("HintState");
            // An empty or missing save leaves the freshly parsed state unchanged.
            if (!string.IsNullOrEmpty(saveState))
            {
                _dataModel.LoadSaveState(saveState);
            }
            TutorialPanel.UpdateGoals(_dataModel.ActiveGoals);
        }
    }
}

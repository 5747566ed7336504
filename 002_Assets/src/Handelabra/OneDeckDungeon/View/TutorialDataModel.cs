/*
 * Holds tutorial content parsed from JSON text: goals in file order and keyed by Goal, the goals
 * active at the start, and popups with optional matching fields. Callers take the next unshown
 * popup that fits a state, action, activation and variant, and advance goals with
 * RemoveActiveGoal, ReplaceActiveGoal and FindNextGoal. Progress is saved and restored as one
 * comma-separated string: popups by their index in the parsed list and goals by enum name. A saved
 * string therefore lines up only with JSON holding popups in the same order.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;
using Handelabra.OneDeckDungeon.Engine;

namespace Handelabra.OneDeckDungeon.View
{
    public class TutorialDataModel
    {
        /// <summary>
        /// Names must match the JSON's goal strings exactly, because Enum.Parse with this overload
        /// is case-sensitive; they are also written into the save string.
        /// </summary>
        public enum Goal
        {
            Explore,
            OpenDoor,
            FillDungeonBox,
            FillArmorBox,
            FillMultiBox,
            SurviveCombat,
            SurvivePeril,
            UseHeroicFeat,
            CreateHeroicDie,
            LearnSkill,
            EquipItem,
            IdentifyPotion,
            UseSkill,
            DrinkPotion,
            LevelUp,
            Descend,
            FightBoss,
            DefeatBoss
        }

        /// <summary>
        /// _allGoals keeps JSON order, which decides what FindNextGoal returns; in _goals a later
        /// duplicate identifier replaces the earlier one, while both stay in the list.
        /// </summary>
        List<TutorialGoal> _allGoals = new List<TutorialGoal>();
        Dictionary<TutorialDataModel.Goal, TutorialGoal> _goals = new Dictionary<Goal, TutorialGoal>();
        List<TutorialPopup> _popups = new List<TutorialPopup>();

		/// <summary>
		/// Holds the same instances as _goals, so Contains, Remove and IndexOf match by reference.
		/// </summary>
		List<TutorialGoal> _activeGoals = new List<TutorialGoal>();

		public TutorialDataModel(string jsonText)
        {
            // An exception at any step, such as a name that isn't a Goal member, is logged and
            // ends parsing, leaving the later sections empty.
            try
            {
                var jsonObject = JSONObject.Parse(jsonText);

                var goals = jsonObject.GetArray("goals");
                foreach (var item in goals)
                {
                    var subObject = item.Obj;
                    var goal = new TutorialGoal(subObject);
                    _goals[goal.Identifier] = goal;
					_allGoals.Add(goal);
                }

				var initialGoals = jsonObject.GetArray("initialGoals");
				foreach (var item in initialGoals)
				{
					// An initial goal must also appear under "goals", or the dictionary lookup
					// throws and parsing stops.
					var identifier = (Goal)Enum.Parse(typeof(Goal), item.Str);
					var goal = _goals[identifier];
					_activeGoals.Add(goal);
				}

                var popups = jsonObject.GetArray("popups");
                foreach (var item in popups)
                {
                    var subObject = item.Obj;
                    var popup = new TutorialPopup(subObject);
                    _popups.Add(popup);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        public Dictionary<TutorialDataModel.Goal, TutorialGoal> Goals
        {
            get
            {
                return _goals;
            }
        }
        public IEnumerable<TutorialGoal> ActiveGoals
        {
            get
            {
                return _activeGoals;
            }
        }
        public void RemoveActiveGoal(TutorialGoal goal)
        {
            _activeGoals.Remove(goal);
        }
        /// <summary>
        /// oldGoal must be active: otherwise IndexOf gives -1 and the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void ReplaceActiveGoal(TutorialGoal oldGoal, TutorialGoal newGoal)
        {
            _activeGoals[_activeGoals.IndexOf(oldGoal)] = newGoal;
        }

        /// <summary>
        /// Only popups neither shown nor queued qualify. State, action and activation filter only
        /// when given, but variant always filters, so a null variant matches only popups without
        /// one. Example: GetPopup(action: "x") returns the first qualifying popup whose Action is
        /// "x" and Variant is null, whatever its state.
        /// </summary>
        public TutorialPopup GetPopup(StateType? state = null, string action = null, string variant = null, string activation = null)
        {
            var found = _popups.Where(p => !p.HasBeenShown && !p.WillBeShown);
            if (state.HasValue)
            {
                found = found.Where(p => p.State == state);
            }
            if (action != null)
            {
                found = found.Where(p => p.Action == action);
            }
            if (activation != null)
            {
                found = found.Where(p => p.Activation == activation);
            }
            found = found.Where(p => p.Variant == variant);
            return found.FirstOrDefault();
        }

        /// <summary>
        /// Returns the first goal in JSON order that is inactive, isn't the given goal and isn't
        /// accomplished, or null when none is left.
        /// </summary>
        public TutorialGoal FindNextGoal(TutorialGoal goal)
        {
            var found = _allGoals.Except(ActiveGoals).Where(g => g != goal && !g.Accomplished);
            return found.FirstOrDefault();
        }

        /// <summary>
        /// Shown popups are stored as list indices and accomplished goals as enum names;
        /// LoadSaveState tells them apart by whether a part parses as an integer.
        /// </summary>
        public string GetSaveState()
        {
            var list = new List<object>();
            for (int i = 0; i < _popups.Count; i++)
            {
                var popup = _popups.ElementAt(i);
                if (popup.HasBeenShown)
                {
                    list.Add(i);
                }
            }
            foreach (var goal in _allGoals.Where(g => g.Accomplished))
            {
                list.Add(goal.Identifier.ToString());
            }
            return list.ToRecursiveString(",");
        }

        public void LoadSaveState(string state)
        {
            // Empty entries are dropped, so an empty string restores nothing.
            string[] components = state.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in components)
            {
                int popupIndex;
                if (int.TryParse(part, out popupIndex))
                {
                    // An index past the end of the popup list is ignored.
                    var popup = _popups.ElementAtOrDefault(popupIndex);
                    if (popup != null)
                    {
                        popup.HasBeenShown = true;
                    }
                }
                else
                {
                    // A part that is neither an integer nor a Goal name makes Enum.Parse throw,
                    // and this method does not catch it.
                    TutorialDataModel.Goal goalID = (TutorialDataModel.Goal)Enum.Parse(typeof(TutorialDataModel.Goal), part);
                    if (_goals.ContainsKey(goalID))
                    {
                        TutorialGoal goal = _goals[goalID];
                        goal.Accomplished = true;
                        // An active goal restored as accomplished is replaced by the next
                        // inactive, unaccomplished goal from FindNextGoal.
                        if (_activeGoals.Contains(goal))
                        {
                            _activeGoals.Remove(goal);
                            TutorialGoal newGoal = this.FindNextGoal(goal);
                            if (newGoal != null)
                            {
                                _activeGoals.Add(newGoal);
                            }
                        }
                    }
                }
            }
        }
    }

    public class TutorialGoal
    {
        public TutorialGoal(JSONObject jsonObject)
        {
            // "identifier" must name a Goal member; Accomplished starts false and is set by
            // LoadSaveState or by callers.
            this.Identifier = (TutorialDataModel.Goal)Enum.Parse(typeof(TutorialDataModel.Goal), jsonObject.GetString("identifier"));
            this.Title = jsonObject.GetString("title");
            this.Description = jsonObject.GetString("description");
        }
        public TutorialDataModel.Goal Identifier { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public bool Accomplished { get; set; }
    }
    public class TutorialPopup
    {
        public TutorialPopup(JSONObject jsonObject)
        {
            this.Text = jsonObject.GetString("text");
            // Only "text" is always read; a missing key leaves its property null. A popup with a
            // null State never matches a GetPopup call that passes a state.
            if (jsonObject.ContainsKey("goal"))
            {
                this.GoalIdentifier = (TutorialDataModel.Goal)Enum.Parse(typeof(TutorialDataModel.Goal), jsonObject.GetString("goal"));
            }
            if (jsonObject.ContainsKey("state"))
            {
                this.State = (StateType)Enum.Parse(typeof(StateType), jsonObject.GetString("state"));
            }
            if (jsonObject.ContainsKey("action"))
            {
                this.Action = jsonObject.GetString("action");
            }
            if (jsonObject.ContainsKey("variant"))
            {
                this.Variant = jsonObject.GetString("variant");
            }
            if (jsonObject.ContainsKey("activation"))
            {
                this.Activation = jsonObject.GetString("activation");
            }
        }
        public string Text { get; set; }
        public StateType? State { get; private set; }
        public TutorialDataModel.Goal? GoalIdentifier { get; private set; }
        public string Action { get; private set; }
        public string Variant { get; private set; }
        public string Activation { get; private set; }
        public bool HasBeenShown { get; set; }
        /// <summary>
        /// HasBeenShown is saved and restored, while WillBeShown is not saved and only keeps the
        /// popup out of GetPopup while it is set.
        /// </summary>
        public bool WillBeShown { get; set; }
    }
}

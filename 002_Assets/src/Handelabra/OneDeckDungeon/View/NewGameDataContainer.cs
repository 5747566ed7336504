/*
 * Holds the choices for a game about to start (heroes, dungeon, potions, difficulty, deck types,
 * per-hero checklists and tutorial flag) on one GameObject, reached through the static Instance.
 * CreateInstance replaces any existing container, then seeds the difficulty from a stored
 * preference or from the campaign, the base deck type and the core potions. The Configure and
 * SetDefault methods then overwrite those choices from an existing game, the tutorial, a random
 * roll or a dungeon identifier. Awake and OnDestroy keep Instance pointing at the live component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class NewGameDataContainer : MonoBehaviour
    {
        public List<string> Heroes = new List<string>();
        public string Dungeon;
        public List<string> Potions = new List<string>();
        public Engine.Difficulty Difficulty;
        public Dictionary<string, Engine.Model.Checklist> Checklists = new Dictionary<string, Engine.Model.Checklist>();
        public bool IsTutorial;
        public HashSet<Engine.DeckType> DeckTypes = new HashSet<Engine.DeckType>();
        /// <summary>
        /// Unity serialization skips this field, so the campaign is only ever set in code.
        /// </summary>
        [System.NonSerialized]
        public Engine.Model.Campaign Campaign;

        /// <summary>
        /// Set by both Awake and CreateInstance, and cleared only by OnDestroy of the current
        /// instance.
        /// </summary>
        public static NewGameDataContainer Instance { get; private set; }

        public static NewGameDataContainer CreateInstance(bool dontDestroy = false, Engine.Model.Campaign campaign = null)
        {
            if (NewGameDataContainer.Instance != null)
            {
                Destroy(NewGameDataContainer.Instance.gameObject);
                // Cleared at once because Destroy only takes effect later; when the old object's
                // OnDestroy finally runs, Instance already points at the new container, so its
                // equality check leaves it alone.
                NewGameDataContainer.Instance = null;
            }

            var containerObj = new GameObject("NewGameDataContainer");
            // AddComponent runs Awake immediately, which already assigns Instance; this assignment
            // stores the same object.
            NewGameDataContainer.Instance = containerObj.AddComponent<NewGameDataContainer>();
            NewGameDataContainer.Instance.Campaign = campaign;

            if (dontDestroy)
            {
                // Keeps the choices alive across the scene load into the game itself.
                DontDestroyOnLoad(containerObj);
            }
            
            if (campaign == null)
            {
                // The stored integer is cast straight to the enum with no range check.
                NewGameDataContainer.Instance.Difficulty = (Engine.Difficulty)PlayerPrefsX.GetInt("DifficultyLevel");
            }
            else
            {
                NewGameDataContainer.Instance.SetDifficultyFromCampaign();
            }
            // The new container's collections start empty, so this leaves exactly BaseGame and the
            // core potions.
            NewGameDataContainer.Instance.DeckTypes.Add(Engine.DeckType.BaseGame);
            NewGameDataContainer.Instance.Potions.AddRange(GameConstants.CoreGamePotions);

            return NewGameDataContainer.Instance;
        }

        /// <summary>
        /// Requires Campaign to be set. It prefers the running game's difficulty, then the last
        /// played game's; with neither, Difficulty keeps its current value.
        /// </summary>
        public void SetDifficultyFromCampaign()
        {
            if (Campaign.CurrentGame != null)
            {
                Difficulty = Campaign.CurrentGame.Difficulty;
            }
            else if (Campaign.PlayedGamesInfo.Count() > 0)
            {
                Difficulty = Campaign.PlayedGamesInfo.Last().Difficulty;
            }
        }

        // this allows you to populate the container using a game that exists in the engine or campaign
        public void ConfigureFromGame(Engine.Model.Game game)
        {
            // Heroes, potions and deck types are replaced with new collections rather than merged.
            Heroes = game.HeroCards.Select(h => h.Identifier).ToList();
            this.Dungeon = game.DungeonCard.Identifier;
            this.Potions = game.InitialPotions.Select(p => p.Identifier).ToList();
            this.Difficulty = game.Difficulty;
            this.DeckTypes = new HashSet<Engine.DeckType>(game.DeckTypes);
            
            if (Campaign != null)
            {
                Checklists = Campaign.CurrentGameChecklistAssignments;
            }
            else if (PlayerPrefsX.GetBool("EnableHeroProgression", true))
            {
                // Entries are added to the existing dictionary, so checklists for heroes from an
                // earlier configuration stay in it.
                foreach (var hero in Heroes)
                {
                    Checklists[hero] = GameSerializer.LoadOrCreateChecklist(hero, "BaseGameChecklist");
                }
            }
        }

        private void Awake()
        {
            // stash the actual game component
            NewGameDataContainer.Instance = this;
        }

        /// <summary>
        /// Only the current instance clears Instance, so destroying a replaced container never
        /// clears its successor.
        /// </summary>
        private void OnDestroy()
        {
            if (this == NewGameDataContainer.Instance)
            {
                NewGameDataContainer.Instance = null;
            }
        }

        /// <summary>
        /// Checklists are not touched, and DeckTypes is not cleared, so any deck types already
        /// present stay alongside BaseGame.
        /// </summary>
        public void ConfigureWithTutorial()
        {
            Heroes.Clear();
            Heroes.Add("Warrior");
            Dungeon = "DragonsCave";
            Potions = GameConstants.CoreGamePotions.ToList();
            Difficulty = Engine.Difficulty.Novice;
            IsTutorial = true;
            this.DeckTypes.Add(Engine.DeckType.BaseGame);
        }

        /// <summary>
        /// Duplicate arguments collapse in the set, and passing no arguments leaves it empty.
        /// </summary>
        public void SetDeckTypes(params Engine.DeckType[] types)
        {
            DeckTypes.Clear();
            DeckTypes.UnionWith(types);
        }

        public void SetDefaultDeckTypes(Engine.Controller.DungeonCardController dungeon)
        {
            SetDefaultDeckTypes(dungeon.Identifier);
        }

        // sets default deck types based on a dungeon identifier (for example when only one choice is available)
        public void SetDefaultDeckTypes(string dungeonIdentifier)
        {
            // A core dungeon gets only BaseGame, a Forest of Shadows dungeon only ForestOfShadows,
            // and any dungeon in neither list gets both.
            if (GameConstants.CoreGameDungeons.Contains(dungeonIdentifier))
            {
                SetDeckTypes(Engine.DeckType.BaseGame);
            }
            else if (GameConstants.ForestOfShadowsDungeons.Contains(dungeonIdentifier))
            {
                SetDeckTypes(Engine.DeckType.ForestOfShadows);
            }
            else
            {
                SetDeckTypes(Engine.DeckType.BaseGame, Engine.DeckType.ForestOfShadows);
            }
        }

        // sets default potions based on a dungeon identifier (for example when only one choice is available)
        public void SetDefaultPotions(string dungeonIdentifier)
        {
            // A Forest of Shadows dungeon gets Cure plus the first available basic potion, which
            // needs that list to be non-empty; any other dungeon gets only Healing.
            Potions.Clear();
            if (GameConstants.ForestOfShadowsDungeons.Contains(dungeonIdentifier))
            {
                Potions.Add("Cure");
                Potions.Add(GameConstants.AvailableBasicPotions.First());
            }
            else
            {
                Potions.Add("Healing");
            }
        }

        /// <summary>
        /// Checklists is not cleared, so entries for heroes from an earlier roll remain; only the
        /// entries for the heroes chosen now are overwritten.
        /// </summary>
        public void ConfigureRandom()
        {
            var random = new System.Random();

            Heroes.Clear();
            Potions.Clear();
            
            // Next returns one of 2^32−1 values from int.MinValue up to int.MaxValue−1, and 2^31−2
            // of them are positive, so one hero comes up slightly less than half the time and two
            // heroes slightly more.
            int numHeroes = (random.Next(int.MinValue, int.MaxValue) > 0) ? 1 : 2;
            Heroes.AddRange(DLCHelper.AllPlayableHeroIdentifiers.TakeRandom(numHeroes, random)); 

            // 50% chance for second hero to be selected
            Dungeon = DLCHelper.AllPlayableDungeonIdentifiers.TakeRandomFirstOrDefault(random);
            DeckTypes.Clear();
            // With the expansion playable, a dungeon always gets its own deck and has about a
            // one-in-two chance of also getting the other.
            if (DLCHelper.IsDeckPlayable(Engine.DeckType.ForestOfShadows))
            {
                // make a dungeon that's not impossible
                if (GameConstants.CoreGameDungeons.Contains(Dungeon))
                {
                    DeckTypes.Add(Engine.DeckType.BaseGame);
                    if (random.Next(int.MinValue, int.MaxValue) > 0)
                    {
                        DeckTypes.Add(Engine.DeckType.ForestOfShadows);
                    }
                }
                else if (GameConstants.ForestOfShadowsDungeons.Contains(Dungeon))
                {
                    DeckTypes.Add(Engine.DeckType.ForestOfShadows);
                    if (random.Next(int.MinValue, int.MaxValue) > 0)
                    {
                        DeckTypes.Add(Engine.DeckType.BaseGame);
                    }
                }
                else
                {
                    // a random combination out of 3
                    var types = random.Next(0, 3);
                    if (types == 0)
                    {
                        SetDeckTypes(Engine.DeckType.BaseGame);
                    }
                    else if (types == 1)
                    {
                        SetDeckTypes(Engine.DeckType.ForestOfShadows);
                    }
                    else
                    {
                        SetDeckTypes(Engine.DeckType.BaseGame, Engine.DeckType.ForestOfShadows);
                    }
                }
            }
            else
            {
                // default deck types based on dungeon (not supported to mix these deck types if FoS isn't owned)
                SetDefaultDeckTypes(Dungeon);
            }

            // Cure is the only initial potion that brings a second, basic potion.
            var initialPotion = DLCHelper.AllPlayableInitialPotionIdentifiers.TakeRandomFirstOrDefault(random);
            Potions.Add(initialPotion);

            if (initialPotion == "Cure")
            {
                // ToList makes a new list, so removing Antidote here does not change the helper's
                // set.
                var availableBasicPotions = DLCHelper.AllPlayableBasicPotionIdentifiers.ToList();
                // remove Antidote if FoS not playable
                if (availableBasicPotions.Contains("Antidote") && !GameConstants.ForestOfShadowsDungeons.Contains(Dungeon) && !DeckTypes.Contains(Engine.DeckType.ForestOfShadows))
                {
                    availableBasicPotions.Remove("Antidote");
                }
                var additionalPotion = availableBasicPotions.TakeRandomFirstOrDefault(random);
                Potions.Add(additionalPotion);
            }
            
            if (PlayerPrefsX.GetBool("EnableHeroProgression", true))
            {
                foreach (var hero in Heroes)
                {
                    var checklist = GameSerializer.LoadOrCreateChecklist(hero, "BaseGameChecklist");
                    Checklists[hero] = checklist;
                }
            }
        }
    }
}

/*
 * Keeps a run of games as one serializable record. Every game is stored as a binary snapshot in a
 * list, and the last entry is the current game. Live Game objects are rebuilt on demand by
 * FindGame and held in a cache that is not serialized, while AddGame and ReplaceCurrentGame write
 * new snapshots. Summaries of finished games are added lazily whenever PlayedGamesInfo is read,
 * and the dungeon, hero and difficulty queries are all derived from those summaries.
 * PrepareForSerialization must run before the campaign itself is saved, so that the last snapshot
 * includes changes made to the live current game.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.IO;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class Campaign : BaseModel
    {
        /// <summary>
        /// Binary snapshots, one per game, indexed by game number. Of these, only the last one is
        /// ever rewritten after it has been added.
        /// </summary>
        private List<byte[]> _gameData;
        /// <summary>
        /// Grows by at most one entry per game, because the game's HasRecordedPlayedGameInfo flag
        /// guards each addition.
        /// </summary>
        private List<PlayedGameInfo> _playedGamesInfo;
        public int SavedModelVersion { get; private set; }

        /// <summary>
        /// Stays null when the constructor receives null. The getter then fills it from the base
        /// game list on first read.
        /// </summary>
        private List<string> _requiredDungeonIdentifiers;
        
        public IEnumerable<Checklist> Checklists { get; private set; }

        public IEnumerable<PlayedGameInfo> PlayedGamesInfo
        {
            get
            {
                // Reading this property may first add the current game's result, so a finished
                // game appears here without a separate call.
                UpdatePlayedGamesInfo();
                return _playedGamesInfo;
            }
        }

        public IEnumerable<string> RequiredDungeonIdentifiers
        {
            get
            {
                if(_requiredDungeonIdentifiers == null)
                {
                    _requiredDungeonIdentifiers = Constants.CanonicalDungeonIdentifiersBaseGame.ToList();
                }
                return _requiredDungeonIdentifiers;
            }
        }

        public Dictionary<string, Checklist> CurrentGameChecklistAssignments { get; private set; }


        public Game CurrentGame
        {
            get
            {
                if(CurrentGameNumber.HasValue)
                {
                    return FindGame(CurrentGameNumber.Value);
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Index of the last snapshot, or null when none exist. With three games stored it is 2.
        /// </summary>
        public int? CurrentGameNumber
        {
            get
            {
                if(_gameData.Count() > 0)
                {
                    return _gameData.Count() - 1;
                }
                return null;
            }
        }
        public IEnumerable<byte[]> GameData { get { return _gameData; } }

        /// <summary>
        /// Excluded from serialization, so this field is null after a campaign is loaded and the
        /// getter below builds an empty cache. Games are then deserialized again on demand.
        /// </summary>
        [NonSerialized]
        private Dictionary<int, Game> _cachedGames;
        private Dictionary<int, Game> CachedGames
        {
            get
            {
                if (_cachedGames == null)
                {
                    _cachedGames = new Dictionary<int, Game>();
                }
                return _cachedGames;
            }
        }

        public int NumberOfGames { get { return _gameData.Count(); } }
        public int NumberOfHeroes { get { return Checklists.Count(); } }

        public IEnumerable<string> AttemptedDungeonIdentifiers { get
            {
                return PlayedGamesInfo.Select(i => { return i.DungeonIdentifier; });
            } }
        /// <summary>
        /// One hero identifier list per recorded game, in recording order, with repeats kept.
        /// </summary>
        public IEnumerable<IEnumerable<string>> UsedHeroIdentifiers { get
            {
                return PlayedGamesInfo.Select(i => { return i.HeroCardIdentifiers; });
            }
        }

        public IEnumerable<string> ConqueredDungeonIdentifiers { get
            {
                // Only wins count. Distinct keeps a dungeon that was beaten twice from being
                // counted twice.
                return PlayedGamesInfo.Where(i => i.EndingResult == EndingResult.WinBossDefeated).Select(i => { return i.DungeonIdentifier; }).Distinct();
            }
        }

        public int NumberOfConqueredDungeons { get { return ConqueredDungeonIdentifiers.Count(); } }

        public bool IsCampaignOver { get { return ConqueredDungeonIdentifiers.ContainsAll(RequiredDungeonIdentifiers); } }
        /// <summary>
        /// Five minus the conquered count: with two dungeons conquered this yields 3. The figure
        /// does not consult RequiredDungeonIdentifiers.
        /// </summary>
        public int NumberOfDungeonsRemaining { get { return 5 - NumberOfConqueredDungeons; } }

        public Difficulty? LowestDifficulty
        {
            get
            {
                // Starts from the current game's difficulty. A lifted comparison against null is
                // false, so with no current game the loop never lowers the value and the result
                // stays null.
                Difficulty? lowestDifficulty = null;
                if (CurrentGame != null)
                {
                    lowestDifficulty = CurrentGame.Difficulty;
                }
                foreach(PlayedGameInfo info in PlayedGamesInfo)
                {
                    if(info.Difficulty < lowestDifficulty)
                    {
                        lowestDifficulty = info.Difficulty;
                    }
                }

                return lowestDifficulty;
            }
        }



        public Campaign(IEnumerable<Checklist> checklists, IEnumerable<string> requiredDungeonIdentifiers)
        {
            SavedModelVersion = 1;
            Checklists = checklists;
            _gameData = new List<byte[]>();
            _playedGamesInfo = new List<PlayedGameInfo>();
            // A null list leaves the field unset, so the RequiredDungeonIdentifiers getter
            // supplies the base game default.
            if (requiredDungeonIdentifiers != null)
            {
                _requiredDungeonIdentifiers = requiredDungeonIdentifiers.ToList();
            }
        }

        public void AddGame(Game game, Dictionary<string, Checklist> checklists)
        {
            // The snapshot is taken now. Later changes to the live game object reach the stored
            // bytes only through PrepareForSerialization or ReplaceCurrentGame.
            byte[] gameData = SerializeGame(game);
            _gameData.Add(gameData);
            // After the Add above the count is at least one, so this holds every time. The live
            // object is cached under its new index so FindGame returns it without deserializing.
            if (CurrentGameNumber.HasValue)
            {
                CachedGames[CurrentGameNumber.Value] = game;
            }
            
            CurrentGameChecklistAssignments = checklists;
        }

        public void ReplaceCurrentGame(Game game)
        {
            // Requires at least one stored game, since RemoveAt(-1) on an empty list throws
            // ArgumentOutOfRangeException. AddGame then appends at the same index, overwrites the
            // cache entry there and keeps the current checklist assignments.
            _gameData.RemoveAt(_gameData.Count - 1);
            AddGame(game, CurrentGameChecklistAssignments);
        }


        private byte[] SerializeGame(Game game)
        {
            BinaryFormatter bFormatter = new BinaryFormatter();
            // Simple assembly style writes and matches types by the assembly's simple name, so the
            // version does not have to match when the bytes are read back.
            bFormatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            MemoryStream stream = null;

            try
            {
                // The resolve handler stays attached only for this call. The finally block
                // detaches it even when serialization throws.
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

                stream = new MemoryStream();

                bFormatter.Serialize(stream, game);
            }
            catch (System.Runtime.Serialization.SerializationException serializationException)
            {
                Log.Error("Failed to serialize. Reason: " + serializationException.Message);
                throw;
            }
            catch (System.IO.IOException iOException)
            {
                Log.Error("Failed to create file. Reason: " + iOException.Message);
                throw;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return stream.GetBuffer();
        }

        private Game DeserializeGame(byte[] gameData)
        {
            Game returnGame = null;
            try
            {
                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

                MemoryStream stream = new MemoryStream(gameData);
                try
                {
                    AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                    returnGame = (Game)bFormatter.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    // Any failure inside deserialization is logged here and not rethrown. The
                    // method then returns null, so callers must check for it, as FindGame does.
                    Log.Error("Exception deserializing Game in Campaign.");
                    Log.Error(ex.Message);
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
                    stream.Close();
                }
            }
            catch (System.Runtime.Serialization.SerializationException serializationException)
            {
                Log.Error("Failed to load Game in Campaign. Reason: " + serializationException.Message);
                throw;
            }
            return returnGame;
        }

        private static System.Reflection.Assembly OnAssemblyResolve(object sender, ResolveEventArgs reArgs)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;

            foreach (Assembly assembly in currentDomain.GetAssemblies())
            {
                AssemblyName assemblyName = assembly.GetName();

                if (reArgs.Name.StartsWith(assemblyName.Name))
                {
                    return assembly;
                }
            }

            return null;
        }




        /// <summary>
        /// Records the current game's summary once the game is over and has an ending result. The
        /// HasRecordedPlayedGameInfo flag prevents a second entry on later reads.
        /// </summary>
        public void UpdatePlayedGamesInfo()
        {
            if (CurrentGame != null && CurrentGame.IsGameOver && !CurrentGame.HasRecordedPlayedGameInfo)
            {
                if(CurrentGame.GameOverEndingResult.HasValue)
                {
                    // Checkmarks and the checked color come from the first checklist only.
                    // GetHighestCheckboxColorAllowedToBeChecked must return a value here, because
                    // .Value throws InvalidOperationException on null.
                    Checklist checklist = Checklists.First();
                    int earnedCheckmarks = checklist.GetEarnedCheckmarksTotal(CurrentGame);
                    CheckboxColor greenestColorThatWasChecked = checklist.GetHighestCheckboxColorAllowedToBeChecked(CurrentGame).Value;

                    PlayedGameInfo info = new PlayedGameInfo(CurrentGameNumber.Value, CurrentGame.DungeonCard, CurrentGame.HeroCards, CurrentGame.GameOverEndingResult.Value, CurrentGame.Difficulty, earnedCheckmarks, greenestColorThatWasChecked);
                    _playedGamesInfo.Add(info);
                    CurrentGame.HasRecordedPlayedGameInfo = true;
                }
            }
        }

        /// <summary>
        /// Looks in the cache first, then deserializes the snapshot at the index and caches it if
        /// that worked. An index at or past NumberOfGames returns null. A failed deserialization
        /// also returns null and is not cached, so the next call tries again. A negative index
        /// reaches ElementAt, which throws ArgumentOutOfRangeException.
        /// </summary>
        public Game FindGame(int index)
        {
            if(CachedGames.ContainsKey(index))
            {
                return CachedGames[index];
            }

            if(index < NumberOfGames)
            {
                Game gameFromDb = DeserializeGame(_gameData.ElementAt(index));
                if(gameFromDb != null)
                {
                    CachedGames.Add(index, gameFromDb);
                }
                else
                {
                    Log.Error("Error deserializing game " + index);
                }
                return gameFromDb;
            }
            return null;
        }


        /// <summary>
        /// Re-serializes the live current game into the last slot so its in-memory changes are
        /// saved with the campaign. With no games stored it does nothing.
        /// </summary>
        public void PrepareForSerialization()
        {

            if (CurrentGame != null)
            {
                byte[] gameData = SerializeGame(CurrentGame);
                _gameData.RemoveAt(_gameData.Count - 1);
                _gameData.Add(gameData);
            }
        }

    }
}

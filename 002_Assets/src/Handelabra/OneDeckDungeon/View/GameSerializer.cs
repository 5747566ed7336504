/*
 * Persists game state as files in Unity's persistent data folder: games, solo campaigns, per-hero
 * checklists, undo snapshots and end-of-game statistics copies, with Steam Cloud branches gated by
 * a flag. Saves go through SaveObjectToPath and loads through LoadDataFromFile, both using
 * BinaryFormatter with relaxed assembly matching and an environment variable set first; loads also
 * add a temporary assembly-resolve hook. File names are built by the Get...FileName and Get...Path
 * helpers as prefix plus kind plus name plus .dat, and the loaders take names relative to the save
 * folder. A static feedback index is stored inside each saved Game's ViewData as JSON and is
 * restored whenever a game or campaign is loaded. The deletion helpers choose files by name
 * patterns, so the naming scheme and the filters in IsSaveFile must stay in step.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using Handelabra.OneDeckDungeon.Engine;
using BeauPie.OrderedDictionary;
using Boomlagoon.JSON;
using System.Runtime.Serialization;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Every member is static, so state such as FeedbackSaveIndex and LastLoadGameException is
    /// shared by all callers in the process.
    /// </summary>
    public class GameSerializer
    {
        /// <summary>
        /// Cleared at the start of each LoadDataFromFile call and set to the caught exception when
        /// file access or deserialization fails. After a null result from LoadGame, LoadCampaign or
        /// LoadChecklist, a non-null value means the read failed, while null means the file loaded
        /// but held another type.
        /// </summary>
        public static Exception LastLoadGameException = null;

        #region Properties
        /// <summary>
        /// Every Steam Cloud branch below is guarded by this value, together with an allowCloudSave
        /// argument where one exists. While it evaluates to false, the local file branches under
        /// PersistentDataPath run.
        /// </summary>
        private static bool UseSteamCloud
        {
            get
            {
                bool useCloud = false;
                return useCloud;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Read once when the class is first initialized; every path below is built from it through
        /// GetSaveFolder.
        /// </summary>
        private static string PersistentDataPath = Application.persistentDataPath;

        /// <summary>
        /// Key under which FeedbackSaveIndex is stored in the JSON view data embedded in saved
        /// games; ProcessViewData reads only this key, so renaming it leaves older saves' indexes
        /// unread.
        /// </summary>
        private const string ViewDataFeedbackSaveIndexKey = "s";
        private const string ViewDataTutorialStateKey = "t";

        /// <summary>
        /// Written into each saved Game's ViewData, overwritten from the ViewData of each loaded
        /// game, and reset to 0 by RemoveContinue.
        /// </summary>
        private static int FeedbackSaveIndex = 0;

        private static byte[] _lastContinueGameBytes;
        #endregion Fields

        #region Methods
        /// <summary>
        /// Only checks that the continue file exists; IsContinueValid goes further and deserializes
        /// it.
        /// </summary>
        public static bool HasContinue()
        {
            return (GetContinueGameFileName()) != null;
        }

        public static bool HasCampaign()
        {
            return (GetContinueCampaignFileName()) != null;
        }

        /// <summary>
        /// Performs a full LoadContinueGame. Besides validating the file, it therefore overwrites
        /// FeedbackSaveIndex from the loaded game's view data and sets LastLoadGameException on
        /// failure.
        /// </summary>
        public static bool IsContinueValid()
        {
            bool isValid = false;
            if (HasContinue())
            {
                Game game = LoadContinueGame();
                if (game != null)
                {
                    isValid = true;
                }
                else
                {
                    Debug.Log("IsContinueValid: game is null.");
                }
            }
            return isValid;
        }

        /// <summary>
        /// Deletes continue-style save files, then the log file. Names containing SoloCampaign
        /// never match IsSaveFile, so the campaign continue survives. Checklist and EndGame
        /// statistics files do not start with save- and survive too, while undo files
        /// (save-Undo-NNN.dat) match and are deleted. keepFeedbackFiles spares local names
        /// containing Feedback.
        /// </summary>
        public static void RemoveContinue(bool forceMultiplayer = false, bool keepFeedbackFiles = false)
        {
            Debug.Log("RemoveContinue");
            // Reset before any deletion, so the next game saved carries 0 in its view data.
            FeedbackSaveIndex = 0;

            if (UseSteamCloud)
            {
                // Names are collected first and deleted in a separate loop, so the index range
                // read from GetFileCount is walked over an unchanged file list.
                List<string> filesToDelete = new List<string>();
                int iFileCount = SteamRemoteStorage.GetFileCount();
                for (int i = 0; i < iFileCount; i++)
                {
                    int size = 0;
                    string file = SteamRemoteStorage.GetFileNameAndSize(i, out size);
                    // No ignoreFeedback flag is passed here, so Feedback save files are deleted
                    // from the cloud even when keepFeedbackFiles is true.
                    if (IsSaveFile(file, false))
                    {
                        filesToDelete.Add(file);
                    }
                }
                foreach (string cloudFile in filesToDelete)
                {
                    try
                    {
                        bool isDeleted = SteamRemoteStorage.FileDelete(cloudFile);
                        if (!isDeleted)
                        {
                            Debug.LogWarning("Failed to delete Steam Cloud file: " + cloudFile);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to delete Steam Cloud continue file: " + cloudFile + " Reason: " + ex);
                    }
                }
            }
            // With the cloud off, this sweep always runs; with the cloud on, local files are swept
            // too unless keepFeedbackFiles is set.
            if (!UseSteamCloud || !keepFeedbackFiles)
            {
                string[] existingSaveFiles = Directory.GetFiles(PersistentDataPath);
                for (int i = 0; i < existingSaveFiles.Length; i++)
                {
                    string saveFile = existingSaveFiles[i];
                    string saveFilename = Path.GetFileName(saveFile);
                    // Each delete has its own try, so a failure on one file is logged and the loop
                    // moves on to the rest.
                    if (IsSaveFile(saveFilename, forceMultiplayer, keepFeedbackFiles))
                    {
                        try
                        {
                            Debug.Log("Deleting continue file: " + saveFile);
                            File.Delete(saveFile);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("Failed to delete continue file. Reason: " + ex);
                        }
                    }
                }
            }

            // The log file is removed whatever the flags, and a missing log is skipped by the
            // Exists check.
            string logFilePath = GetLogFilePath();
            if (File.Exists(logFilePath))
            {
                try
                {
                    File.Delete(logFilePath);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to delete log file. Reason: " + ex);
                }
            }
        }

        public static void RemoveFeedbackFiles()
        {
            RemoveSaveFiles("Feedback");
        }

        /// <summary>
        /// Matches by substring anywhere in the name, case-sensitively and whatever the extension,
        /// so RemoveSaveFiles("Undo") removes save-Undo-000.dat and any other file whose name
        /// contains Undo. It works on the local folder only and does not consult UseSteamCloud.
        /// </summary>
        private static void RemoveSaveFiles(string prefix)
        {
            string[] existingSaveFiles = Directory.GetFiles(PersistentDataPath);
            for (int i = 0; i < existingSaveFiles.Length; i++)
            {
                string saveFile = existingSaveFiles[i];
                string saveFilename = Path.GetFileName(saveFile);
                if (saveFilename.Contains(prefix))
                {
                    try
                    {
                        Debug.Log("Deleting file: " + saveFile);
                        File.Delete(saveFile);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to delete file. Reason: " + ex);
                    }
                }
            }
        }

        public static void RemoveUndoFiles()
        {
            RemoveSaveFiles("Undo");
        }

        // This assumes that the caller has already adjusted the game model.
        // It will save a copy of the current game model to the next undo game file.
        public static void SaveNextUndoFile(bool isCampaign)
        {
            // Numbering continues from the highest existing undo index. With save-Undo-004.dat
            // present the next name is Undo-005, and with no undo file it is Undo-000, because
            // {1:000} pads the index to three digits.
            string lastUndo = GetLastUndoFileName();

            int nextIndex = 0;
            if (lastUndo != null)
            {
                nextIndex = GetUndoFileIndex(lastUndo) + 1;
            }
            string nextUndo = string.Format("{0}-{1:000}", "Undo", nextIndex);
            // The snapshot is copied from what is already persisted, not from the in-memory model.
            // For a campaign it is the last entry of GameData in the SoloCampaign file; otherwise
            // it is the raw bytes of the ContinueGame file. If neither exists, bytes stays null
            // and nothing is written.
            byte[] bytes = null;
            if (isCampaign)
            {
                Campaign campaign = LoadContinueCampaign();
                if (campaign != null)
                {
                    bytes = campaign.GameData.Last();
                }
            }
            else
            {
                string continueFile = GetContinueGameFileName();
                if (continueFile != null)
                {
                    bytes = ReadBytes(continueFile);
                }
            }

            if (bytes != null)
            {
                Debug.LogFormat("Saving undo file to {0}", nextUndo);
                // expandName true wraps Undo-005 into the full save name (prefix, save-, .dat),
                // which GetUndoFileIndex later parses back. allowCloudSave false keeps undo
                // snapshots local.
                bool successful = WriteBytes(nextUndo, bytes, true, false);
                if (!successful)
                {
                    Debug.LogErrorFormat("Failed to write undo file to {0}", nextUndo);
                }
            }
        }

        /// <summary>
        /// Returns the bare file name, without folder, of the undo file with the highest parsed
        /// index, or null when no name contains Undo. Ties keep the first file met, since only a
        /// strictly greater index replaces the current choice.
        /// </summary>
        public static string GetLastUndoFileName()
        {
            string result = null;
            int maxIndex = -1;

            string[] existingFiles = Directory.GetFiles(PersistentDataPath);
            for (int i = 0; i < existingFiles.Length; i++)
            {
                string fullPath = existingFiles[i];
                string filename = Path.GetFileName(fullPath);

                    // Any file containing Undo is parsed by GetUndoFileIndex. Its int.Parse throws
                    // FormatException if the remainder is not a number, and that exception is not
                    // caught here.
                    if (filename.Contains("Undo"))
                    {
                        if (result == null)
                        {
                            result = filename;
                            maxIndex = GetUndoFileIndex(filename);
                        }
                        else
                        {
                            int currentIndex = GetUndoFileIndex(filename);
                            if (currentIndex > maxIndex)
                            {
                                result = filename;
                                maxIndex = currentIndex;
                            }
                        }
                    }
            }
            Debug.Log("Last undo filename: " + result);
            return result;
        }

        /// <summary>
        /// Strips the prefix, the words Undo and save-, the .dat extension and every hyphen, then
        /// parses what is left. Example: save-Undo-007.dat becomes save--007.dat, then -007.dat,
        /// then -007, then 007, giving 7.
        /// </summary>
        private static int GetUndoFileIndex(string name)
        {
            int result = 0;
            
            string filePrefix = GetFilePrefix();
            if (!String.IsNullOrEmpty(filePrefix) && name.StartsWith(filePrefix))
            {
                name = name.Replace(filePrefix, string.Empty);
            }

            string numberOnly = name.Replace("Undo", string.Empty)
                .Replace("save-", string.Empty)
                .Replace(".dat", string.Empty)
                .Replace("-", string.Empty);
            result = int.Parse(numberOnly);

            return result;
        }

        #region Quick Save Game

        // Determines whether the specified filename matches the expected game save file format
        private static bool IsSaveFile(string filename, bool forceMultiplayer = false, bool ignoreFeedback = false)
        {
            bool isSaveFile = false;
            // The prefix is removed before the pattern test, so only the part after it has to
            // start with save- and end with .dat.
            string filePrefix = GetFilePrefix(forceMultiplayer);
            if (!String.IsNullOrEmpty(filePrefix) && filename.StartsWith(filePrefix))
            {
                filename = filename.Replace(filePrefix, string.Empty);
            }
            isSaveFile = filename.StartsWith("save-") && filename.EndsWith(".dat");
            // A Feedback name drops out only when ignoreFeedback is set; by default such names
            // still count as save files.
            if (ignoreFeedback && filename.Contains("Feedback"))
            {
                isSaveFile = false;
            }
            // This exclusion ignores both flags, which keeps the solo campaign file out of every
            // IsSaveFile-based deletion.
            if (filename.Contains("SoloCampaign"))
            {
                isSaveFile = false;
            }
            return isSaveFile;
        }

        private static string GetViewData()
        {
            // Only FeedbackSaveIndex is written, as a one-entry object under the short key; for
            // example, an index of 3 is stored as the number 3 under that key.
            JSONObject jsonData = new JSONObject
            {
                { ViewDataFeedbackSaveIndexKey, FeedbackSaveIndex }
            };
            string viewData = jsonData.ToString();
            return viewData;
        }

        /// <summary>
        /// Inverse of GetViewData. Empty data, a parse failure or a missing key each leave
        /// FeedbackSaveIndex unchanged; the first two are logged as warnings. The stored number is
        /// cast to int, dropping any fraction.
        /// </summary>
        private static void ProcessViewData(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    JSONObject jsonData = JSONObject.Parse(data);
                    if (jsonData != null)
                    {
                        if (jsonData.ContainsKey(ViewDataFeedbackSaveIndexKey))
                        {
                            FeedbackSaveIndex = (int)jsonData.GetNumber(ViewDataFeedbackSaveIndexKey);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("ProcessViewData: view data is not the right type.");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarningFormat("ProcessViewData: Failed to load view data: {0}. Data = {1}", ex, data);
                }
            }
            else
            {
                Debug.LogWarning("ProcessViewData: view data is empty.");
            }
        }

        private static bool SaveGameToPath(Game game, string path, bool quiet, bool allowCloudSave = true)
        {
            // ViewData is overwritten on the caller's game object itself before serializing, so
            // that object carries the current feedback index afterward.
            game.ViewData = GetViewData();
            return SaveObjectToPath(game, path, quiet, allowCloudSave);
        }

        private static bool SaveChecklistToPath(Checklist checklist, string path, bool quiet, bool allowCloudSave = true)
        {
            return SaveObjectToPath(checklist, path, quiet, allowCloudSave);
        }

        private static bool SaveCampaignToPath(Campaign campaign, string path, bool quiet, bool allowCloudSave = true)
        {
            // A campaign between games may have no CurrentGame. In that case no view data is
            // stored, and LoadCampaign later skips ProcessViewData for it.
            if(campaign.CurrentGame != null)
            {
                campaign.CurrentGame.ViewData = GetViewData();
            }

            // Runs after the view data is stamped and immediately before serialization; keep that
            // order if either step moves.
            campaign.PrepareForSerialization();

            Debug.Log("SaveCampaignToPath calling SaveObjectToPath");
            return SaveObjectToPath(campaign, path, quiet, allowCloudSave);
        }


        /// <summary>
        /// Shared writer for every save kind. It returns true only when serialization finished
        /// locally or Steam reported the write succeeded. Any exception is logged by category and
        /// yields false, and the stream is closed in finally on every path.
        /// </summary>
        private static bool SaveObjectToPath(object obj, string path, bool quiet, bool allowCloudSave = true)
        {
            SetEnvironmentVariables();
            bool saveResult = false;
            Stream stream = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Simple assembly style does not require an exact assembly version match when the
                // file is read back, so saves remain loadable after the game's assemblies are
                // rebuilt.
                bf.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

                if (allowCloudSave && UseSteamCloud)
                {
                    // Cloud files are keyed by bare file name, so the folder part of path is
                    // dropped.
                    path = Path.GetFileName(path);
                    MemoryStream memStream = new MemoryStream();
                    stream = memStream;

                    bf.Serialize(memStream, obj);
                    // GetBuffer returns the whole backing array, which can be longer than the
                    // serialized data, so the stream's Length is passed as the byte count.
                    saveResult = SteamRemoteStorage.FileWrite(path, memStream.GetBuffer(), (int)memStream.Length);
                    if (!saveResult)
                    {
                        Debug.LogWarning("Failure saving to Steam Cloud: " + path);
                    }
                }
                else
                {
                    // FileMode.Create truncates an existing file, so a save replaces the previous
                    // one in place. If Serialize throws partway through, saveResult stays false
                    // and the partly written file remains.
                    FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                    stream = fileStream;

                    bf.Serialize(stream, obj);
                    saveResult = true;
                }

                if (!quiet)
                {
                    // Read before the finally block closes the stream, so Length is still
                    // available here.
                    Debug.Log("Serialized object is " + stream.Length + " bytes");
                    if (saveResult)
                    {
                        Debug.Log("Successfully saved object to " + path);
                    }
                }
            }
            catch (SerializationException ex)
            {
                Debug.LogError("Failed to serialize. Reason: " + ex);
            }
            catch (IOException ex)
            {
                Debug.LogError("Failed to create file. Reason: " + ex);
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to save for some other reason: " + ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return saveResult;
        }

        public static bool SaveChecklist(Checklist checklist, string heroIdentifier, bool quiet)
        {
            // Checklists are keyed per hero. For example, heroIdentifier hero1 saves to prefix
            // plus checklist-hero1.dat, which does not start with save-, so RemoveContinue leaves
            // it alone.
            string path = GetChecklistFilePath(heroIdentifier);
            return SaveChecklistToPath(checklist, path, quiet, true);
        }

        public static bool SaveCampaign(Campaign campaign, string name, bool quiet)
        {
            // name is a bare save name; it is trimmed and wrapped into prefix plus save- plus name
            // plus .dat.
            string path = GetSaveFilePath(name);
            return SaveCampaignToPath(campaign, path, quiet, true);
        }

        public static bool SaveForContinue(Game game)
        {
            // Quiet save under the fixed ContinueGame name that HasContinue, LoadContinueGame and
            // SaveNextUndoFile look for.
            string path = GetSaveFilePath("ContinueGame");
            bool save = SaveGameToPath(game, path, true, true);
            return save;
        }

        public static bool SaveForContinue(Campaign campaign)
        {
            // Saved under SoloCampaign, the name GetContinueCampaignFileName checks and IsSaveFile
            // excludes from continue cleanup.
            bool save = SaveCampaign(campaign, "SoloCampaign", true);
            return save;
        }

        // Intentionally user-inaccessible file that will collect game files even if Steam Cloud is enabled
        public static bool SaveForFutureStatistics(Game game)
        {
            // The DateTime.Now.ToBinary value makes each name distinct per save time. Because the
            // name starts with EndGame- rather than save-, RemoveContinue never deletes it.
            // allowCloudSave false means these copies are always written locally.
            string path = GetSaveFolder() + "EndGame-" + GetFilePrefix(false) + DateTime.Now.ToBinary() + ".dat";
            return SaveGameToPath(game, path, false, false);
        }

        // Intentionally user-inaccessible file that will collect game files even if Steam Cloud is enabled
        public static bool SaveForFutureStatistics(Campaign campaign)
        {
            string path = GetSaveFolder() + "EndSoloCampaign-" + GetFilePrefix(false) + DateTime.Now.ToBinary() + ".dat";
            // Calls SaveObjectToPath directly rather than SaveCampaignToPath, so neither the view
            // data stamp nor PrepareForSerialization is applied before this copy is written.
            return SaveObjectToPath(campaign, path, false, false);
        }

        public static bool HasPastGames()
        {
            // Counts any .dat file in the save folder, including continue, checklist, undo and
            // statistics files, so it returns true as soon as any one of them exists.
            string savePath = GameSerializer.GetSaveFolder();
            string[] singleplayerFiles = Directory.GetFiles(savePath, "*" + ".dat");
            return singleplayerFiles.Length > 0;
        }

        public static Game LoadContinueGame()
        {
            // Returns null when no continue file exists, or when it fails to load or holds
            // something other than a Game; only the load attempt sets LastLoadGameException.
            Game continueGame = null;
            string continueFile = GetContinueGameFileName();
            if (continueFile != null)
            {
                continueGame = LoadGame(continueFile);
            }
            return continueGame;
        }

        public static Campaign LoadContinueCampaign()
        {
            Campaign campaign = null;
            string continueFile = GetContinueCampaignFileName();
            if (continueFile != null)
            {
                campaign = LoadCampaign(continueFile);
            }
            return campaign;
        }

        // Generic method for loading anything serializable
        public static object LoadDataFromFile(string name, bool allowCloudSave = true)
        {
            // Cleared first, so a value left over from an earlier failure is not mistaken for this
            // call's result.
            LastLoadGameException = null;
            SetEnvironmentVariables();
            Stream stream = null;
            object loadedObject = null;
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;

                string filename = null;
                if (allowCloudSave && UseSteamCloud)
                {
                    // On the cloud path name is used as given; locally it is joined to the save
                    // folder, so callers pass a file name without a folder, such as the ones
                    // GetContinueGameFileName returns.
                    filename = name;
                    int size = SteamRemoteStorage.GetFileSize(filename);
                    byte[] data = new byte[size];
                    MemoryStream memStream = new MemoryStream(data, true);
                    stream = memStream;
                    int readSize = SteamRemoteStorage.FileRead(filename, data, size);
                    if (size != readSize)
                    {
                        Debug.Log("Steam Cloud size should be " + size + " but read " + readSize);
                    }
                }
                else
                {
                    filename = GetSaveFolder() + name;
                    FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                    stream = fileStream;
                }

                // The resolver is attached only around Deserialize and removed in finally, so a
                // failed load cannot leave extra handlers stacked up across later loads.
                AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                loadedObject = bf.Deserialize(stream);
                Debug.Log("Successfully loaded data from " + name + " (" + filename + ")");
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to load game. Reason: " + ex);
                LastLoadGameException = ex;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return loadedObject;
        }

        // Load the game based off of the file name given.
        public static Game LoadGame(string name, bool allowCloudSave = true)
        {
            Game game = null;
            object loadedObject = LoadDataFromFile(name, allowCloudSave);
            // The type test rejects other payloads, such as a Campaign stored under this name, and
            // returns null without setting LastLoadGameException.
            if (loadedObject != null && loadedObject is Game)
            {
                game = loadedObject as Game;
                // Loading any game, even only to inspect it, overwrites the shared
                // FeedbackSaveIndex.
                ProcessViewData(game.ViewData);
            }
            return game;
        }

        public static Checklist LoadChecklist(string heroIdentifier)
        {
            Checklist result = null;
            string name = GetChecklistFileFullName(heroIdentifier);
            object loadedObject = LoadDataFromFile(name);
            if (loadedObject != null && loadedObject is Checklist)
            {
                result = loadedObject as Checklist;
            }
            return result;
        }

        public static Checklist LoadOrCreateChecklist(string heroIdentifier, string checklistIdentifier)
        {
            // Tries the saved file first. If that yields nothing and checklistIdentifier is
            // non-empty, a new Checklist is made; otherwise null is returned. The saved focus and
            // basic skill choices are then applied from player preferences.
            Checklist result = null;
            string name = GetChecklistFileFullName(heroIdentifier);
            if (DoesSaveFilenameExist(name))
            {
                result = LoadChecklist(heroIdentifier);
            }
            if (result == null && !String.IsNullOrEmpty(checklistIdentifier))
            {
                result = new Checklist();
            }
            // set focus
            if (result != null && result.ChoosableFocuses.Count() > 0)
            {
                // A stored preference wins; the first choosable focus is used only when none is
                // stored for this hero. The Count check keeps First from running on an empty list.
                string focusKey = GameConstants.GetChecklistFocusKey(heroIdentifier);
                string focus = PlayerPrefsX.GetString(focusKey, result.ChoosableFocuses.First().Identifier);
                result.SetChosenFocus(focus);
            }
            // set basic skill only if they have a basic skill choice  
            if (result != null && result.ActiveTalents.Any(t => t.TalentType == TalentType.BasicSkill))
            {
                // Only a checklist with an active BasicSkill talent gets a basic skill restored;
                // the fallback is the first basic skill card definition.
                string basicSkillKey = GameConstants.GetChecklistBasicSkillKey(heroIdentifier);
                string basicSkill = PlayerPrefsX.GetString(basicSkillKey, result.BasicSkillCardDefinitions.First().Identifier);
                result.SetChosenBasicSkill(basicSkill);
            }
            return result;
        }
        
        public static Campaign LoadCampaign(string name)
        {
            // Restores FeedbackSaveIndex from the campaign's current game when there is one; a
            // campaign without a current game leaves the index as it was.
            Campaign campaign = null;
            object loadedObject = LoadDataFromFile(name);
            if (loadedObject != null && loadedObject is Campaign)
            {
                campaign = loadedObject as Campaign;
                Game game = campaign.CurrentGame;
                if (game != null)
                {
                    ProcessViewData(game.ViewData);
                }
            }
            return campaign;
        }

        public static byte[] ReadBytes(string name, bool allowCloudSave = true)
        {
            // Returns the raw file contents without deserializing, as used for undo snapshots. It
            // returns null after logging when the file cannot be read, for example a missing file.
            byte[] data = null;
            try
            {
                if (allowCloudSave && UseSteamCloud)
                {
                    string filename = name;
                    int size = SteamRemoteStorage.GetFileSize(filename);
                    data = new byte[size];
                    int readSize = SteamRemoteStorage.FileRead(filename, data, size);
                    if (size != readSize)
                    {
                        Debug.Log("Steam Cloud size should be " + size + " but read " + readSize);
                    }
                }
                else
                {
                    string filename = GetSaveFolder() + name;
                    data = File.ReadAllBytes(filename);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read game data. Reason: " + e);
            }
            return data;
        }

        public static bool WriteBytes(string name, byte[] bytes, bool expandName = true, bool allowCloudSave = true)
        {
            // With expandName true, name is a bare save name, so Undo-005 becomes prefix plus
            // save-Undo-005.dat; with false, name is written as given after the prefix. Locally,
            // WriteAllBytes replaces any existing file. Returns false after logging on failure.
            bool success = false;
            try
            {
                if (allowCloudSave && UseSteamCloud)
                {
                    string filename = expandName ? GetSaveFileFullName(name) : GetFilePrefix(false) + name;
                    success = SteamRemoteStorage.FileWrite(filename, bytes, bytes.Length);
                    if (!success)
                    {
                        Debug.LogWarning("Failure saving to Steam Cloud: " + filename);
                    }
                }
                else
                {
                    string path = expandName ? GetSaveFilePath(name) : GetSaveFolder() + GetFilePrefix(false) + name;
                    File.WriteAllBytes(path, bytes);
                    success = true;
                }
            }
            catch (IOException ex)
            {
                Debug.LogError("Failed to create file. Reason: " + ex);
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to save for some other reason: " + ex);
            }
            return success;
        }

        public static string GetSaveFolder()
        {
            // Ends with the directory separator, so callers append file names by plain
            // concatenation.
            return PersistentDataPath + Path.DirectorySeparatorChar;
        }

        public static string GetSaveFileFullName(string name)
        {
            // Trim affects only name, so " ContinueGame " and "ContinueGame" map to the same file.
            return GetFilePrefix(false) + "save-" + name.Trim() + ".dat";
        }

        public static string GetChecklistFileFullName(string heroIdentifier)
        {
            return GetFilePrefix(false) + "checklist-" + heroIdentifier.Trim() + ".dat";
        }

        public static string GetSaveFilePath(string name)
        {
            string path = GetSaveFolder() + GetSaveFileFullName(name);
            return path;
        }

        public static string GetChecklistFilePath(string heroIdentifier)
        {
            string path = GetSaveFolder() + GetChecklistFileFullName(heroIdentifier);
            return path;
        }

        public static string GetLogFilePath()
        {
            // The log shares the folder and prefix with the saves, and RemoveContinue deletes it.
            return GetSaveFolder() + GetFilePrefix(false) + "log.txt";
        }

        public static string GetLogCopyFilePath()
        {
            return GetSaveFolder() + GetFilePrefix(false) + "log-copy.txt";
        }

        public static string GetFilePrefix(bool forceMultiplayer = false)
        {
            // forceMultiplayer is not read, so every call returns the same value. Every name
            // builder and every parser that strips a prefix calls this, so a change here has to
            // keep both sides matching.
            string prefix = String.Empty;
            return prefix;
        }

        public static void CopyLogFile()
        {
            // Overwrites any earlier copy; failures are logged rather than thrown.
            try
            {
                string fullPath = GetLogFilePath();
                if (File.Exists(fullPath))
                {
                    File.Copy(fullPath, GetLogCopyFilePath(), true);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        public static bool DoesSaveFilenameExist(string name)
        {
            // name is relative to the save folder, and null or empty returns false. Unlike the
            // load and save helpers, this takes no allowCloudSave flag and follows UseSteamCloud
            // alone.
            bool doesFileExist = false;
            if (!String.IsNullOrEmpty(name))
            {
                if (UseSteamCloud)
                {
                    string filename = name;
                    doesFileExist = SteamRemoteStorage.FileExists(filename);
                }
                else
                {
                    string filename = GetSaveFolder() + name;
                    doesFileExist = File.Exists(filename);
                }
            }
            return doesFileExist;
        }

        public static void DeleteSaveFilename(string name, bool allowCloudSave = true)
        {
            // Locally, File.Delete does not treat a missing file as an error; other failures are
            // logged, not thrown.
            if (allowCloudSave && UseSteamCloud)
            {
                string filename = name;
                bool deleteSuccessful = SteamRemoteStorage.FileDelete(filename);
                if (!deleteSuccessful)
                {
                    Debug.LogWarning("Failed to delete Steam Cloud file: " + filename);
                }
            }
            else
            {
                string filename = GetSaveFolder() + name;
                try
                {
                    File.Delete(filename);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failed to delete save file. Reason: " + ex);
                }
            }
        }

        // Determine if the save game exists. Returns the name of the file to be used in the load game helpers if true.
        public static string GetContinueGameFileName()
        {
            // Returns the bare name for LoadGame, not a full path, because LoadDataFromFile
            // prepends the save folder itself.
            string fileName = GetSaveFileFullName("ContinueGame");
            bool fileExists = DoesSaveFilenameExist(fileName);
            if (!fileExists)
            {
                fileName = null;
            }
            return fileName;
        }

        public static string GetChecklistFileName(string heroIdentifier)
        {
            // Same existence check as the continue helpers, returning the checklist file name or
            // null.
            string fileName = GetChecklistFileFullName(heroIdentifier);
            bool fileExists = DoesSaveFilenameExist(fileName);
            if (!fileExists)
            {
                fileName = null;
            }
            return fileName;
        }

        public static string GetContinueCampaignFileName()
        {
            string fileName = GetSaveFileFullName("SoloCampaign");
            bool fileExists = DoesSaveFilenameExist(fileName);
            if (!fileExists)
            {
                fileName = null;
            }
            return fileName;
        }

        private static string GetSaveNameFromFileName(string fileName)
        {
            // Reverses GetSaveFileFullName: save-ContinueGame.dat yields ContinueGame. A null
            // replacement in Replace removes each match.
            string result = fileName;

            string filePrefix = GetFilePrefix();
            if (!String.IsNullOrEmpty(filePrefix))
            {
                result = result.Replace(filePrefix, string.Empty);
            }
            result = result.Replace("save-", string.Empty).Replace(".dat", null);
            return result;
        }

        private static void SetEnvironmentVariables()
        {
            // Called before every serialize and deserialize; Mono reads this variable to choose
            // its reflection-based serializer.
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }

        /// <summary>
        /// Returns the first loaded assembly whose simple name begins the requested name, so a
        /// request whose full name carries a different version still finds the loaded assembly of
        /// that name. Returning null lets the normal resolution failure proceed.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs reArgs)
        {
            // Look through all currently loaded assemblies for the one we're trying to resolve.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                AssemblyName assemblyName = assembly.GetName();
                if (reArgs.Name.StartsWith(assemblyName.Name))
                {
                    return assembly;
                }
            }

            return null;
        }
        #endregion
        #endregion
    }
}

/*
 * Provides the shared base for game definitions read from JSON text files embedded in the
 * assembly, plus a large set of typed getters that derived classes call from their LoadJSON
 * override. A definition is built either from a file and array name, where LoadByIdentifier
 * re-reads the whole resource, scans the named array and passes the first entry whose "identifier"
 * matches to LoadJSON, or directly from a JSONObject already in hand. The getters share one
 * convention: a missing key throws unless isOptional is set, in which case null or a supplied
 * default is returned. Enum-valued fields go through Enum.Parse. Definitions referenced by
 * identifier are resolved through DefinitionCache, while nested objects are built as new
 * definition instances.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using System.Reflection;
using System.Linq.Expressions;


namespace Handelabra.OneDeckDungeon.Engine.Model
{
    /// <summary>
    /// Subclasses supply only LoadJSON; the constructors decide whether and when it runs. Because
    /// LoadJSON is called from a base constructor, it executes before the derived constructor's
    /// body, so fields set only in that body are not yet assigned while it runs, and anything it
    /// sets may be overwritten afterwards.
    /// </summary>
    public abstract class BaseDefinition
    {
        /// <summary>
        /// Resource file name and array key, kept so LoadByIdentifier can re-read the file later;
        /// only the file-based constructors assign them, so they stay null in definitions built
        /// from a JSONObject.
        /// </summary>
        string _filename;
        /// <summary>
        /// Key of the top-level JSON array that holds all entries of this definition kind inside
        /// the resource file.
        /// </summary>
        string _baseObjectName;

        /// <summary>
        /// Only LoadByIdentifier sets this to true. Definitions built from a JSONObject, or from a
        /// file without an identifier, always report false even though LoadJSON may have run.
        /// </summary>
        public bool WasDefinitionFound { get; private set; }

        /// <summary>
        /// Receives one entry object and fills the subclass's properties, normally through the
        /// protected getters below, which use Identifier in their error text.
        /// </summary>
        public abstract void LoadJSON(JSONObject jsonObject);

        /// <summary>
        /// Appears in nearly every error message below, so it is set before any parsing where a
        /// constructor receives it; otherwise it is null unless a subclass's LoadJSON assigns it.
        /// </summary>
        public string Identifier { get; protected set; }
        /// <summary>
        /// The base class never assigns this; any value comes from a subclass, through the
        /// protected setter.
        /// </summary>
        public string ExpansionIdentifier { get; protected set; } // can be null.

        /// <summary>
        /// Controls only whether a failed lookup is logged; a missing definition never throws from
        /// LoadByIdentifier either way.
        /// </summary>
        bool _errorIfNotFound = true;

        /// <summary>
        /// Reads and parses the named array, so a missing resource or malformed JSON throws here,
        /// but no entry is passed to LoadJSON and Identifier stays null.
        /// </summary>
        public BaseDefinition(string filename, string baseObjectName)
        {
            _filename = filename;
            _baseObjectName = baseObjectName;

            // The parsed array is not kept; every later LoadByIdentifier call opens and parses the
            // resource again.
            LoadJSONArray(_filename, baseObjectName);
        }

        /// <summary>
        /// With loadJSON false only the fields are stored; a subclass can call LoadByIdentifier
        /// later, which reuses _filename and _baseObjectName.
        /// </summary>
        public BaseDefinition(string filename, string baseObjectName, string identifier, bool loadJSON = true, bool errorIfNotFound = true)
        {
            // Assigned before the lookup so that getter exceptions raised inside LoadJSON name the
            // definition being loaded.
            Identifier = identifier;
            _filename = filename;
            _baseObjectName = baseObjectName;
            _errorIfNotFound = errorIfNotFound;

            // A definition that is not found leaves the object constructed but unfilled; callers
            // must check WasDefinitionFound rather than expect an exception.
            if (loadJSON)
                LoadByIdentifier(identifier);
        }

        /// <summary>
        /// Builds from an entry supplied by the caller, with no file access; when loadJSON is false
        /// nothing is parsed here.
        /// </summary>
        public BaseDefinition(JSONObject jsonObject, string identifier, bool loadJSON = true)
        {
            // Set first so errors thrown from LoadJSON carry the identifier.
            Identifier = identifier;
            if(loadJSON)
                LoadJSON(jsonObject);
        }

        /// <summary>
        /// Identifier is null while LoadJSON runs here, so any getter error text will show an empty
        /// name unless LoadJSON sets Identifier first.
        /// </summary>
        public BaseDefinition(JSONObject jsonObject)
        {
            LoadJSON(jsonObject);
        }

        /// <summary>
        /// Static so it can be used without an instance; it therefore calls the static GetArray,
        /// which returns null when the key is absent instead of throwing.
        /// </summary>
        public static JSONArray LoadJSONArray(string filename, string baseObjectName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Embedded resources are addressed by namespace plus file name, so a filename "Foes"
            // maps to "Handelabra.OneDeckDungeon.Engine.Definitions.Foes.txt"; the file must sit
            // in that folder with the EmbeddedResource build action.
            string resourceName = "Handelabra.OneDeckDungeon.Engine.Definitions." + filename + ".txt";
            // Returns null when no resource has that exact name, which leads to the second
            // exception below.
            Stream stream = assembly.GetManifestResourceStream(resourceName);

            // Disposing the StreamReader in the using block also closes the underlying resource
            // stream.
            if (stream != null)
            {
                string fullVersion = null;
                using (StreamReader sr = new StreamReader(stream))
                {
                    // The whole file is read into memory and parsed in one go, even when only one
                    // entry is needed.
                    fullVersion = sr.ReadToEnd();
                }

                // If baseObjectName is not a top-level key of the file, the static GetArray
                // returns null and that null is returned to the caller.
                if (fullVersion != null)
                    return GetArray(JSONObject.Parse(fullVersion), baseObjectName);
                else
                    throw new Exception("LoadJSONArray() Could not load JSON from resource for FileName: " + filename);
            }
            else
                throw new Exception("LoadJSONArray() Could not load resource named: " + resourceName + ". Did you set the Build Action to EmbeddedResource?");
        }

        /// <summary>
        /// Linear scan over the array; the comparison is an exact, case-sensitive string match, and
        /// when identifiers repeat, the first matching entry wins.
        /// </summary>
        protected void LoadByIdentifier(string identifier)
        {
            // The array named by _baseObjectName must exist in the file, since the result is
            // enumerated directly.
            foreach (JSONValue jsonValue in LoadJSONArray(_filename, _baseObjectName))
            {
                JSONObject jsonObject = jsonValue.Obj;
                // Not optional, so every entry in the array must carry an "identifier" key or this
                // scan throws, even for entries before the match.
                string objIdentifier = GetString(jsonObject, "identifier", false, false);
                // The lookup uses the identifier exactly as written in the file, with no
                // lowercasing.
                if (objIdentifier == identifier)
                {
                    LoadJSON(jsonObject);
                    // Set after LoadJSON, so it stays false if LoadJSON throws.
                    WasDefinitionFound = true;
                    break;
                }
            }

            // A miss leaves every subclass property at its default.
            if (!WasDefinitionFound)
            {
                // With _errorIfNotFound false a miss is silent, which suits optional lookups.
                if(_errorIfNotFound)
                    Log.Error("Could not load definition with identifier: " + identifier);
            }
        }

        /// <summary>
        /// Three outcomes: key missing and required throws; key present but null logs an error when
        /// required and returns null; optional and missing returns null quietly. An empty string is
        /// returned as is, not treated as missing.
        /// </summary>
        protected string GetString(JSONObject jsonObject, string strIdentifier, bool isOptional = false, bool outputToLower = false)
        {
            if (jsonObject.ContainsKey(strIdentifier))
            {
                string str = jsonObject.GetString(strIdentifier);
                if (str != null)
                {
                    // Turns each backslash-quote pair left in the text into a plain double quote,
                    // e.g. a stored say \"hi\" becomes say "hi".
                    str = str.Replace("\\\"", "\"");

                    // ToLower uses the current culture's casing rules.
                    if (outputToLower)
                        str = str.ToLower();
                    return str;
                }
                else if (!isOptional)
                    Log.Error("GetString() found key " + strIdentifier + ", but the resulting string was null.");
            }
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain key " + strIdentifier + ", which is not optional.");

            // Reached for an optional missing key and for a present key whose value is null.
            return null;
        }

        /// <summary>
        /// A present key returns its stored value; the default applies only when the key is absent
        /// and isOptional is true.
        /// </summary>
        protected bool GetBoolean(JSONObject jsonObject, string strIdentifier, bool isOptional = false, bool defautValueIfUnspecified = false)
        {
            if (jsonObject.ContainsKey(strIdentifier))
                return jsonObject.GetBoolean(strIdentifier);
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain key " + strIdentifier + ", which is not optional.");

            return defautValueIfUnspecified;
        }

        /// <summary>
        /// Same rules as GetBoolean, but lets callers distinguish absent from false by leaving the
        /// default at null.
        /// </summary>
        protected bool? GetBooleanNullable(JSONObject jsonObject, string strIdentifier, bool isOptional = false, bool? defaultValueIfUnspecified = null)
        {
            if (jsonObject.ContainsKey(strIdentifier))
                return jsonObject.GetBoolean(strIdentifier);
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain key " + strIdentifier + ", which is not optional.");

            return defaultValueIfUnspecified;
        }

        /// <summary>
        /// Instance version: a null object throws with the owner's identifier, and a missing
        /// required key throws rather than returning null.
        /// </summary>
        protected JSONArray GetArray(JSONObject jsonObject, string arrayIdentifier, bool isOptional = false)
        {
            // Reached when a caller passes a nested object that was itself optional and absent.
            if (jsonObject == null)
                throw new Exception(Identifier + "'s provided JSONObject was null! Could not get array: " + arrayIdentifier);

            if (jsonObject.ContainsKey(arrayIdentifier))
                return jsonObject.GetArray(arrayIdentifier);
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain key " + arrayIdentifier + ", which is not optional.");
            return null;
        }

        /// <summary>
        /// Lenient static version used by LoadJSONArray: an absent key gives null and nothing is
        /// checked or logged.
        /// </summary>
        public static JSONArray GetArray(JSONObject jsonObject, string arrayIdentifier)
        {
            if (jsonObject.ContainsKey(arrayIdentifier))
                return jsonObject.GetArray(arrayIdentifier);

            return null;
        }

        /// <summary>
        /// valueIfNull is returned only when the key is absent and optional; a present key always
        /// yields its number.
        /// </summary>
        protected int? GetInteger(JSONObject jsonObject, string integerIdentifier, bool isOptional = false, int? valueIfNull = null)
        {
            if (jsonObject == null)
                throw new Exception(Identifier + "'s provided JSONObject was null! Could not get integer: " + integerIdentifier);

            // The cast to int drops any fractional part toward zero, so 2.9 becomes 2 and -2.9
            // becomes -2.
            if (jsonObject.ContainsKey(integerIdentifier))
                return (int)jsonObject.GetNumber(integerIdentifier);
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain key " + integerIdentifier + ", which is not optional.");

            return valueIfNull;
        }

        /// <summary>
        /// Returns null for an optional missing key; there is no default parameter, unlike
        /// GetInteger.
        /// </summary>
        protected float? GetFloat(JSONObject jsonObject, string floatIdentifier, bool isOptional = false)
        {
            if (jsonObject == null)
                throw new Exception(Identifier + "'s provided JSONObject was null! Could not get float: " + floatIdentifier);

            if (jsonObject.ContainsKey(floatIdentifier))
                return (float)jsonObject.GetNumber(floatIdentifier);
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain key " + floatIdentifier + ", which is not optional.");

            return null;
        }

        /// <summary>
        /// Same pattern as GetFloat; converting a number outside decimal's range to decimal throws
        /// OverflowException.
        /// </summary>
        protected decimal? GetDecimal(JSONObject jsonObject, string decimalIdentifier, bool isOptional = false)
        {
            if (jsonObject == null)
                throw new Exception(Identifier + "'s provided JSONObject was null! Could not get decimal: " + decimalIdentifier);

            // Values come back through the JSON number, so any precision that number lacks is not
            // restored by decimal.
            if (jsonObject.ContainsKey(decimalIdentifier))
                return (decimal)jsonObject.GetNumber(decimalIdentifier);
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain key " + decimalIdentifier + ", which is not optional.");

            return null;
        }

        /// <summary>
        /// The returned sequence is lazy, so each enumeration re-reads the JSON array; callers that
        /// iterate more than once may want to materialize it.
        /// </summary>
        protected IEnumerable<string> GetArrayStr(JSONObject jsonObject, string arrayIdentifier, bool isOptional)
        {
            JSONArray jArray = GetArray(jsonObject, arrayIdentifier, isOptional);
            // A missing optional array returns null here, not an empty sequence.
            if (jArray != null)
                return jArray.Select(a => a.Str);

            return null;
        }

        /// <summary>
        /// Builds one ChallengeBoxDefinition per array element, passing this definition's
        /// Identifier and the element's zero-based position so each box knows its owner and slot.
        /// </summary>
        protected IEnumerable<ChallengeBoxDefinition> GetArrayChallengeBoxDefinitions(JSONObject jsonObject, string arrayIdentifier, bool isOptional = false)
        {
            JSONArray jArray = GetArray(jsonObject, arrayIdentifier, isOptional);
            List<ChallengeBoxDefinition> challengeBoxDefinitionList = new List<ChallengeBoxDefinition>();
            if (jArray != null)
            {
                // Elements are assumed to be objects; the position passed below follows the order
                // of the JSON array, e.g. the third entry gets index 2.
                IEnumerable<JSONObject> jObjects = jArray.Select(a => a.Obj);
                for (int i = 0; i < jObjects.Count(); i++)
                {
                    ChallengeBoxDefinition challengeBoxDef = new ChallengeBoxDefinition(jObjects.ElementAt(i), Identifier, i);
                    if (challengeBoxDef != null)
                        challengeBoxDefinitionList.Add(challengeBoxDef);
                }
            }
            // Always non-null: an absent optional array gives an empty list.
            return challengeBoxDefinitionList;
        }

        /// <summary>
        /// Single box from a nested object rather than an array; it is created with no owner
        /// identifier and index 0.
        /// </summary>
        protected ChallengeBoxDefinition GetPerilChallengeBoxDefinition(JSONObject jsonObject, string key, bool isOptional)
        {
            JSONObject jObject = GetObject(jsonObject, key, isOptional);
            if (jObject != null)
            {
                return new ChallengeBoxDefinition(jObject, null, 0);
            }

            return null;
        }

        /// <summary>
        /// Lazy like GetArrayStr, and each number is truncated to int when enumerated, so 1.5
        /// yields 1.
        /// </summary>
        protected IEnumerable<int> GetArrayInt(JSONObject jsonObject, string arrayIdentifier, bool isOptional)
        {
            JSONArray jArray = GetArray(jsonObject, arrayIdentifier, isOptional);
            if (jArray != null)
                return jArray.Select(a =>  (int)a.Number);

            return null;
        }

        /// <summary>
        /// Unlike GetArray and GetInteger, there is no null check on jsonObject here, so callers
        /// must pass a real object.
        /// </summary>
        protected JSONObject GetObject(JSONObject jsonObject, string objectKey, bool isOptional = false)
        {
            if (jsonObject.ContainsKey(objectKey))
                return jsonObject.GetObject(objectKey);
            else if (!isOptional)
                throw new Exception("JSONObject for " + Identifier + " does not contain object key " + objectKey + ", which is not optional.");
            return null;
        }

        /// <summary>
        /// An empty string is treated like a missing value. A required key that is absent makes
        /// GetString throw first, so the "did not provide" exception below covers only
        /// present-but-empty or present-but-null values.
        /// </summary>
        protected EffectClassType? GetEffectClassType(JSONObject jsonObject, string key, bool isOptional = false)
        {
            string classTypeStr = GetString(jsonObject, key, isOptional);
            if (classTypeStr != "" && classTypeStr != null)
            {
                try
                {
                    // Enum.Parse here is case-sensitive and also accepts numeric text or
                    // comma-joined names, so "3" yields the value 3 whether or not a member has
                    // that value.
                    object effectClassType = Enum.Parse(typeof(EffectClassType), classTypeStr);
                    if (effectClassType != null)
                        return (EffectClassType)effectClassType;
                    else
                        throw new Exception(Identifier + ": Provided class type of " + classTypeStr + " could not be converted to an EffectClassType.");
                }
                catch (ArgumentException ex)
                {
                    // Rewraps the parse failure with the whole JSON object in the message, so a
                    // bad spelling in a data file can be located.
                    throw new ArgumentException("The following jsonObject tried to create EffectClassType " + classTypeStr + ", which does not exist in the EffectClassType enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            else if (!isOptional)
                throw new Exception(Identifier + " did not provide a classtype.");

            return null;
        }

        /// <summary>
        /// Each string goes through GetConditionType(string), so an unknown name throws the raw
        /// ArgumentException without the JSON dump.
        /// </summary>
        protected IEnumerable<ConditionType> GetConditionTypes(JSONObject jsonObject, string key, bool isOptional = false)
        {
            List<ConditionType> conditions = new List<ConditionType>();
            IEnumerable<string> conditionStrings = GetArrayStr(jsonObject, key, isOptional);
            if (conditionStrings != null)
            {
                foreach (string str in conditionStrings)
                {
                    ConditionType condition = GetConditionType(str);
                    conditions.Add(condition);
                }
            }

            // Returns null, not an empty list, when the array is absent or empty, unlike
            // GetDieCombos and GetDieTypes, so callers must null-check.
            if (conditions.Count() > 0)
                return conditions;
            else
                return null;
        }

        /// <summary>
        /// Same shape as GetEncounterType: empty or null text is absent, an optional absence gives
        /// null, and a bad name is rethrown with the JSON object attached.
        /// </summary>
        protected LootType? GetLootType(JSONObject jsonObject, string key, bool isOptional)
        {
            string lootTypeStr = GetString(jsonObject, key, isOptional);
            LootType? result;
            // Empty text counts as missing here, so with isOptional false a value of "" throws.
            if (lootTypeStr != "" && lootTypeStr != null)
            {
                try
                {
                    result = GetLootType(lootTypeStr);
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create LootType " + lootTypeStr + ", which does not exist in the LootType enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            else
            {
                if (!isOptional)
                    throw new Exception(Identifier + " did not provide a classtype.");
                else
                    return null;
            }
            return result;
        }

        /// <summary>
        /// Enum.Parse either returns a value or throws, so bad names reach the caller as
        /// ArgumentException, which the object-based overload above catches and rewraps.
        /// </summary>
        protected LootType GetLootType(string str)
        {
            // Case-sensitive match against LootType member names.
            object lootType = Enum.Parse(typeof(LootType), str);
            if (lootType != null)
                return (LootType)lootType;
            else
                throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an LootType.");
        }

        /// <summary>
        /// Single-value counterpart of GetConditionTypes, with the same empty-as-missing and rewrap
        /// rules as GetLootType.
        /// </summary>
        protected ConditionType? GetConditionType(JSONObject jsonObject, string key, bool isOptional = false)
        {
            string conditionTypeStr = GetString(jsonObject, key, isOptional);
            ConditionType? result;
            if (conditionTypeStr != "" && conditionTypeStr != null)
            {
                try
                {
                    result = GetConditionType(conditionTypeStr);
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create ConditionType " + conditionTypeStr + ", which does not exist in the ConditionType enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            else
            {
                if (!isOptional)
                    throw new Exception(Identifier + " did not provide a classtype.");
                else
                    return null;
            }
            return result;
        }

        /// <summary>
        /// Shared by the single-value and array getters; parsing is case-sensitive.
        /// </summary>
        protected ConditionType GetConditionType(string conditionTypeStr)
        {
            object conditionType = Enum.Parse(typeof(ConditionType), conditionTypeStr);
            if (conditionType != null)
                return (ConditionType)conditionType;
            else
                throw new Exception(Identifier + ": Provided class type of " + conditionTypeStr + " could not be converted to an ConditionType.");
        }

        /// <summary>
        /// Always returns a list, empty when the array is absent and optional; each entry is handed
        /// to the DieCombo constructor.
        /// </summary>
        protected IEnumerable<DieCombo> GetDieCombos(JSONObject jsonObject, string key, bool isOptional = false)
        {
            List<DieCombo> dieCombos = new List<DieCombo>();
            IEnumerable<string> dieComboStrings = GetArrayStr(jsonObject, key, isOptional);
            if (dieComboStrings != null)
            {
                foreach (string str in dieComboStrings)
                {
                    DieCombo dieCombo = GetDieCombo(str);
                    if(dieCombo != null)
                        dieCombos.Add(dieCombo);
                }
            }

            // Order of the combos matches the order in the JSON array.
            return dieCombos;
        }

        /// <summary>
        /// Unlike the enum getters, an empty string is not treated as missing; "" is passed
        /// straight to the DieCombo constructor.
        /// </summary>
        protected DieCombo GetDieCombo(JSONObject jsonObject, string key, bool isOptional = false)
        {
            string dieComboStr = GetString(jsonObject, key, isOptional);
            // A null comes back for an optional absent key, or from a present key whose value is
            // null.
            if (dieComboStr != null)
            {
                return GetDieCombo(dieComboStr);
            }
            return null;
        }

        /// <summary>
        /// Empty text is not treated as missing here: "" reaches Enum.Parse, which throws, and the
        /// exception is rewrapped with the JSON object.
        /// </summary>
        protected SetChallengeBoxValueType? GetSetChallengeBoxValueType(JSONObject jsonObject, string key, bool isOptional)
        {
            string str = GetString(jsonObject, key, isOptional);
            // With isOptional false, an absent key has already thrown inside GetString.
            if (str != null)
            {
                try
                {
                    object setValueType = Enum.Parse(typeof(SetChallengeBoxValueType), str);
                    if (setValueType != null)
                        return (SetChallengeBoxValueType)setValueType;
                    else
                        throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an SetChallengeBoxValueType.");
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create SetChallengeBoxValueType " + str + ", which does not exist in the SetChallengeBoxValueType enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Same parse-and-rewrap pattern, but returns defaultValue instead of null when the key is
        /// optional and absent, so the result is never null.
        /// </summary>
        protected EffectPriority GetEffectPriority(JSONObject jsonObject, string key, bool isOptional, EffectPriority defaultValue)
        {
            string str = GetString(jsonObject, key, isOptional);
            if (str != null)
            {
                try
                {
                    object effectPriority = Enum.Parse(typeof(EffectPriority), str);
                    if (effectPriority != null)
                        return (EffectPriority)effectPriority;
                    else
                        throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an EffectPriority.");
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create EffectPriority " + str + ", which does not exist in the EffectPriority enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            // Also returned when the key is present with a null value and isOptional is true.
            return defaultValue;
        }

        /// <summary>
        /// Nullable variant of the same pattern: null when absent and optional, a rewrapped
        /// ArgumentException for an unknown name.
        /// </summary>
        protected BoxContent? GetBoxContent(JSONObject jsonObject, string key, bool isOptional)
        {
            string str = GetString(jsonObject, key, isOptional);
            if (str != null)
            {
                try
                {
                    object boxContent = Enum.Parse(typeof(BoxContent), str);
                    if (boxContent != null)
                        return (BoxContent)boxContent;
                    else
                        throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an BoxContent.");
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create BoxContent " + str + ", which does not exist in the BoxContent enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            return null;
        }
        /// <summary>
        /// Non-nullable like GetEffectPriority: the caller's valueIfUndefined stands in when the
        /// key is optional and missing.
        /// </summary>
        protected Beneficiary GetBeneficiary(JSONObject jsonObject, string key, bool isOptional, Beneficiary valueIfUndefined)
        {
            string str = GetString(jsonObject, key, isOptional);
            if (str != null)
            {
                try
                {
                    object beneficiary = Enum.Parse(typeof(Beneficiary), str);
                    if (beneficiary != null)
                        return (Beneficiary)beneficiary;
                    else
                        throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an Beneficiary.");
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create Beneficiary " + str + ", which does not exist in the Beneficiary enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            return valueIfUndefined;
        }

        /// <summary>
        /// The default is null unless the caller supplies one, so an absent optional key can still
        /// map to a chosen StateType.
        /// </summary>
        protected StateType? GetStateType(JSONObject jsonObject, string key, bool isOptional, StateType? valueIfUndefined = null)
        {
            string str = GetString(jsonObject, key, isOptional);
            if (str != null)
            {
                try
                {
                    object stateType = Enum.Parse(typeof(StateType), str);
                    if (stateType != null)
                        return (StateType)stateType;
                    else
                        throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an StateType.");
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create StateType " + str + ", which does not exist in the StateType enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            return valueIfUndefined;
        }

        /// <summary>
        /// Same pattern again, with a required fallback so callers always receive a policy value.
        /// </summary>
        protected ChildEffectPolicy GetChildEffectPolicy(JSONObject jsonObject, string key, bool isOptional, ChildEffectPolicy valueIfUndefined)
        {
            string str = GetString(jsonObject, key, isOptional);
            if (str != null)
            {
                try
                {
                    object childEffectPolicy = Enum.Parse(typeof(ChildEffectPolicy), str);
                    if (childEffectPolicy != null)
                        return (ChildEffectPolicy)childEffectPolicy;
                    else
                        throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an ChildEffectPolicy.");
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create ChildEffectPolicy " + str + ", which does not exist in the ChildEffectPolicy enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            return valueIfUndefined;
        }

        /// <summary>
        /// Thin wrapper so both DieCombo getters build combos the same way; any validation of the
        /// text happens in the DieCombo constructor.
        /// </summary>
        protected DieCombo GetDieCombo(string dieComboStr)
        {
            return new DieCombo(dieComboStr);
        }

        /// <summary>
        /// Empty or null text counts as absent. An optional absence returns null, a required one
        /// throws, and an unknown name is rethrown with the JSON object attached.
        /// </summary>
        protected EncounterType? GetEncounterType(JSONObject jsonObject, string key, bool isOptional = false)
        {
            string encounterString = GetString(jsonObject, key, isOptional);
            EncounterType? result;
            if (encounterString != "" && encounterString != null)
            {
                try
                {
                    result = GetEncounterType(encounterString);
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create EncounterType " + encounterString + ", which does not exist in the EncounterType enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            else
            {
                if (!isOptional)
                    throw new Exception(Identifier + " did not provide an encounterType.");
                else
                    return null;
            }

            return result;
        }

        /// <summary>
        /// Mirrors GetEncounterType for ChallengeType, including treating "" as missing.
        /// </summary>
        protected ChallengeType? GetChallengeType(JSONObject jsonObject, string key, bool isOptional = false)
        {
            string ChallengeTypeString = GetString(jsonObject, key, isOptional);
            ChallengeType? result;
            if (ChallengeTypeString != "" && ChallengeTypeString != null)
            {
                try
                {
                    result = GetChallengeType(ChallengeTypeString);
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("The following jsonObject tried to create ChallengeType " + ChallengeTypeString + ", which does not exist in the ChallengeType enum:\n" + jsonObject + "\n" + ex.Message);
                }
            }
            else
            {
                if (!isOptional)
                    throw new Exception(Identifier + " did not provide an ChallengeTypeStr.");
                else
                    return null;
            }

            return result;
        }

        /// <summary>
        /// Declared nullable but either returns a value or throws, which is why the array getter
        /// below can call .Value without a check.
        /// </summary>
        protected EncounterType? GetEncounterType(string encounterTypeString)
        {
            object objEncounterType = Enum.Parse(typeof(EncounterType), encounterTypeString);
            if (objEncounterType != null)
                return (EncounterType)objEncounterType;
            else
                throw new Exception(Identifier + ": Provided class type of " + encounterTypeString + " could not be converted to an EncounterType.");
        }

        /// <summary>
        /// Same as GetEncounterType(string): a value or an exception, never null.
        /// </summary>
        protected ChallengeType? GetChallengeType(string ChallengeTypeString)
        {
            object objChallenge = Enum.Parse(typeof(ChallengeType), ChallengeTypeString);
            if (objChallenge != null)
                return (ChallengeType)objChallenge;
            else
                throw new Exception(Identifier + ": Provided class type of " + ChallengeTypeString + " could not be converted to an ChallengeType.");
        }

        /// <summary>
        /// Used by both DieType getters; unknown names throw ArgumentException without the JSON
        /// dump.
        /// </summary>
        protected DieType? GetDieType(string dieTypeString)
        {
            object objDieType = Enum.Parse(typeof(DieType), dieTypeString);
            if (objDieType != null)
                return (DieType)objDieType;
            else
                throw new Exception(Identifier + ": Provided class type of " + dieTypeString + " could not be converted to an DieType.");
        }

        /// <summary>
        /// Turns short text into a Quantity. Later checks override earlier ones: "upto" or "&lt;="
        /// gives UpTo, "all" gives All, "any" gives Any, an x gives Dynamic, a dash gives Between,
        /// and anything else is Exactly. A dash always wins, so negative numbers cannot be written
        /// here.
        /// </summary>
        protected Quantity GetQuantity(JSONObject jsonObject, string key, bool isOptional)
        {
            string str = GetString(jsonObject, key, isOptional);
            if (str != null)
            {
                // Lowercased first, so "UpTo3" and "upto3" parse alike.
                str = str.ToLower();
                NumberType? numberType = null;
                int? between1 = null;
                int? between2 = null;
                int? multiplier = null;
                // Both markers are stripped so only the number remains for int.Parse, e.g. "<=4"
                // becomes "4", giving between1 0 and between2 4.
                if (str.Contains("upto") || str.Contains("<="))
                {
                    numberType = NumberType.UpTo;
                    str = str.Replace("upto", "").Replace("<=", "");
                }
                // Any text containing these words is matched, not just the bare word, and no
                // bounds are parsed for All or Any.
                if (str.Contains("all"))
                    numberType = NumberType.All;
                if (str.Contains("any"))
                    numberType = NumberType.Any;
                //Has Multiplier
                if (str.Contains("x"))
                {
                    // Any x in the text selects Dynamic, and no bounds are parsed for it.
                    numberType = NumberType.Dynamic;
                    // The multiplier is taken from after the last slash, so "x/2" gives multiplier
                    // 2; a plain "x" leaves it null.
                    if (str.Contains("/"))
                    {
                        string[] multiplierSplit = str.Split('/');
                        int mut = 1;
                        int.TryParse(multiplierSplit.Last(), out mut);
                        multiplier = mut;
                    }
                }
                // Checked last, so it overrides every earlier type; "1-3" gives between1 1 and
                // between2 3.
                if (str.Contains("-"))
                    numberType = NumberType.Between;

                // Plain text such as "3" matches no marker and falls through to Exactly.
                if (numberType == null)
                    numberType = NumberType.Exactly;

                // Only these two types need a single integer, which becomes the upper bound.
                if (numberType == NumberType.Exactly || numberType == NumberType.UpTo)
                {
                    try
                    {
                        // For UpTo the markers were already removed, so "upto2" parses "2" here.
                        between2 = int.Parse(str);
                    }
                    catch (FormatException ex)
                    {
                        // Logs which key and text failed before rethrowing the FormatException, so
                        // the caller still sees the failure.
                        Log.Warning(Identifier + " did not provide a valid \"" + key + "\" value to parse to an int: " + str);
                        throw ex;
                    }
                }

                // UpTo always starts from zero, e.g. "upto2" yields the range 0 to 2.
                if (numberType == NumberType.UpTo)
                    between1 = 0;
                // Split on the dash; only the first two parts are used, and an empty part makes
                // int.Parse throw FormatException.
                if (numberType == NumberType.Between)
                {
                    // "1-3" splits into "1" and "3".
                    string[] strBetween = str.Split('-');
                    between1 = int.Parse(strBetween.ElementAt(0));
                    between2 = int.Parse(strBetween.ElementAt(1));
                }
                // Exactly is a range of one value, e.g. "3" yields 3 to 3.
                if (numberType == NumberType.Exactly)
                    between1 = between2;

                // Bounds and multiplier stay null for All, Any and Dynamic.
                return new Quantity(numberType.Value, between1, between2, multiplier);
            }
            return null;
        }

        /// <summary>
        /// Always returns a list, empty when the optional array is absent; an unknown name throws
        /// ArgumentException.
        /// </summary>
        protected IEnumerable<DieType> GetDieTypes(JSONObject jsonObject, string key, bool isOptional)
        {
            List<DieType> dieTypes = new List<DieType>();
            IEnumerable<string> dieTypeStrings = GetArrayStr(jsonObject, key, isOptional);
            if (dieTypeStrings != null)
            {
                foreach(string str in dieTypeStrings)
                {
                    // GetDieType(string) throws rather than returning null, so the HasValue check
                    // always passes.
                    DieType? dieType = GetDieType(str);
                    if (dieType.HasValue)
                        dieTypes.Add(dieType.Value);
                }
            }

            return dieTypes;
        }

        /// <summary>
        /// Absent and required already throws inside GetString; this method's own exception covers
        /// a present key whose value is null.
        /// </summary>
        protected DieType? GetDieType(JSONObject jsonObject, string key, bool isOptional)
        {
            // An empty string is not treated as missing here and reaches Enum.Parse.
            string dieTypeStr = GetString(jsonObject, key, isOptional);
            if (dieTypeStr != null)
            {
                return GetDieType(dieTypeStr);
            }
            else if (!isOptional)
                throw new Exception(Identifier + ": Does not provide key \"" + key + "\", which is not optional.");

            return null;
        }

        /// <summary>
        /// Public array variant; an unknown name throws the raw ArgumentException from Enum.Parse,
        /// with no JSON dump.
        /// </summary>
        public IEnumerable<EncounterType> GetArrayEncounterType(JSONObject jsonObject, string key, bool isOptional = false)
        {
            List<EncounterType> encounterTypes = new List<EncounterType>();
            IEnumerable<string> encounterStrings = GetArrayStr(jsonObject, key, isOptional);
            if (encounterStrings != null)
            {
                foreach (string str in encounterStrings)
                {
                    // GetEncounterType(string) never returns null, so reading .Value is safe.
                    EncounterType? encounter = GetEncounterType(str);
                    encounterTypes.Add(encounter.Value);
                }
            }

            return encounterTypes;
        }

        /// <summary>
        /// Same as GetArrayEncounterType, for the Item enum.
        /// </summary>
        public IEnumerable<Item> GetArrayItemTypes(JSONObject jsonObject, string key, bool isOptional = false)
        {
            List<Item> itemTypes = new List<Item>();
            IEnumerable<string> itemStrings = GetArrayStr(jsonObject, key, isOptional);
            if (itemStrings != null)
            {
                foreach (string str in itemStrings)
                {
                    Item? item = GetItemType(str);
                    itemTypes.Add(item.Value);
                }
            }

            return itemTypes;
        }

        /// <summary>
        /// Returns a value or throws; Enum.Parse is case-sensitive here.
        /// </summary>
        protected Item? GetItemType(string itemString)
        {
            object item = Enum.Parse(typeof(Item), itemString);
            if (item != null)
                return (Item)item;
            else
                throw new Exception(Identifier + ": Provided class type of " + itemString + " could not be converted to an ItemType.");
        }

        /// <summary>
        /// Resolves an effect by identifier through DefinitionCache, so the same shared definition
        /// is returned rather than a new copy; compare GetEffectDefinition, which builds one
        /// inline.
        /// </summary>
        public EffectDefinition GetEffectDefinitionLookup(JSONObject jsonObject, string key, bool isOptional)
        {
            string effIdentifier = GetString(jsonObject, key, isOptional);
            if (effIdentifier != null)
            {
                // The meaning of the second argument is defined by DefinitionCache.
                EffectDefinition effDef = DefinitionCache.GetEffectDefinition(effIdentifier, true);
                return effDef;
            }
            else
            {
                // Only reached for a present key with a null value, since a required absent key
                // already threw in GetString.
                if (!isOptional)
                    Log.Error("Could not find effectIdentifier \"" + effIdentifier + "\", which is not optional.");
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh EffectDefinition from a nested object, passing this definition's
        /// Identifier as owner and the isChildEffect flag through.
        /// </summary>
        public EffectDefinition GetEffectDefinition(JSONObject jsonObject, string key, bool isOptional = false, bool isChildEffect = false)
        {
            JSONObject jObject = GetObject(jsonObject, key, isOptional);
            if (jObject != null)
            {
                // Each call creates a new instance, so two definitions holding equal nested
                // objects do not share it.
                EffectDefinition effDef = new EffectDefinition(jObject, Identifier, isChildEffect);
                return effDef;
            }
            else
            {
                // A required absent key throws in GetObject first, so this log is reached only if
                // GetObject returns null for a present key.
                if (!isOptional)
                    Log.Error("Could not find parse EffectDefinition \"" + key + "\", which is not optional.");
                return null;
            }
        }

        /// <summary>
        /// Same cache lookup as GetSkillDefinition(JSONObject), but it also logs when a required
        /// value is present yet null.
        /// </summary>
        public SkillDefinition GetSkillDefinitionByIdentifier(JSONObject jsonObject, string key, bool isOptional)
        {
            string identifier = GetString(jsonObject, key, isOptional);
            if (identifier != null)
                return DefinitionCache.GetSkillDefinition(identifier);
            else if (!isOptional)
                Log.Error("Could not find Skill by Identifier with Key: " + key);

            return null;
        }

        /// <summary>
        /// Nested-object counterpart: a new HeroicFeatDefinition is built from the inline object
        /// rather than looked up.
        /// </summary>
        public HeroicFeatDefinition GetHeroicFeatDefinition(JSONObject jsonObject, string key, bool isOptional)
        {
            JSONObject jObject = GetObject(jsonObject, key, isOptional);
            if (jObject != null)
                return new HeroicFeatDefinition(jObject);
            else if (!isOptional)
                Log.Error("Could not find parse HeroicFeatDefinition \"" + key + "\", which is not optional.");

            return null;
        }

        /// <summary>
        /// Reads a foe identifier and resolves it through the cache; returns null for an optional
        /// absent key.
        /// </summary>
        public FoeDefinition GetFoeDefinition(JSONObject jsonObject, string key, bool isOptional)
        {
            string foeIdentifier = GetString(jsonObject, key, isOptional);
            if (foeIdentifier != null)
            {
                return GetFoeDefinition(foeIdentifier);
            }
            return null;
        }

        /// <summary>
        /// Cache lookup by exact identifier; whatever DefinitionCache returns for an unknown
        /// identifier is passed through.
        /// </summary>
        public FoeDefinition GetFoeDefinition(string identifier)
        {
            FoeDefinition foeDef = DefinitionCache.GetFoeDefinition(identifier);
            return foeDef;
        }

        /// <summary>
        /// Same by-identifier pattern as GetFoeDefinition, resolving peril definitions through the
        /// cache.
        /// </summary>
        public PerilDefinition GetPerilDefinition(JSONObject jsonObject, string key, bool isOptional)
        {
            string foeIdentifier = GetString(jsonObject, key, isOptional);
            if (foeIdentifier != null)
            {
                return GetPerilDefinition(foeIdentifier);
            }
            return null;
        }

        /// <summary>
        /// Shared overload used by the JSON-keyed version above.
        /// </summary>
        public PerilDefinition GetPerilDefinition(string identifier)
        {
            PerilDefinition perilDef = DefinitionCache.GetPerilDefinition(identifier);
            return perilDef;
        }

        /// <summary>
        /// Returns null silently when the key is optional and absent; it does not log.
        /// </summary>
        public SkillDefinition GetSkillDefinition(JSONObject jsonObject, string key, bool isOptional = false)
        {
            string skillIdentifier = GetString(jsonObject, key, isOptional);
            if (skillIdentifier != null)
            {
                return GetSkillDefinition(skillIdentifier);
            }
            return null;
        }

        /// <summary>
        /// Cache lookup shared by both JSON-keyed skill getters.
        /// </summary>
        public SkillDefinition GetSkillDefinition(string identifier)
        {
            SkillDefinition skillDef = DefinitionCache.GetSkillDefinition(identifier);
            return skillDef;
        }

        /// <summary>
        /// Reads a potion identifier and resolves it through the cache.
        /// </summary>
        public PotionDefinition GetPotionDefinition(JSONObject jsonObject, string key, bool isOptional)
        {
            string potionIdentifier = GetString(jsonObject, key, isOptional);
            if (potionIdentifier != null)
            {
                return GetPotionDefinition(potionIdentifier);
            }
            return null;
        }

        /// <summary>
        /// Overload for callers that already hold the identifier string.
        /// </summary>
        public PotionDefinition GetPotionDefinition(string identifier)
        {
            PotionDefinition potionDef = DefinitionCache.GetPotionDefinition(identifier);
            return potionDef;
        }

        /// <summary>
        /// No rewrapping here: an unknown name, including an empty string, throws the raw
        /// ArgumentException from Enum.Parse.
        /// </summary>
        public RewardType? GetRewardType(JSONObject jsonObject, string key, bool isOptional)
        {
            string str = GetString(jsonObject, key, isOptional);
            if (str != null)
            {
                // Case-sensitive parse; numeric text is also accepted by Enum.Parse.
                object rewardType = Enum.Parse(typeof(RewardType), str);
                if (rewardType != null)
                    return (RewardType)rewardType;
                else
                    throw new Exception(Identifier + ": Provided class type of " + str + " could not be converted to an RewardType.");
            }
            return null;
        }

        /// <summary>
        /// Builds a new PerilOptionDefinition from the nested object; null for an optional absent
        /// key.
        /// </summary>
        public PerilOptionDefinition GetPerilOptionDefinition(JSONObject jsonObject, string key, bool isOptional = false)
        {
            JSONObject jObject = GetObject(jsonObject, key, isOptional);
            if (jObject != null)
            {
                return new PerilOptionDefinition(jObject);
            }
            return null;
        }
    }
}

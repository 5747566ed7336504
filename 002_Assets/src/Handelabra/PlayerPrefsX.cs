using UnityEngine;

namespace Handelabra
{
    public class PlayerPrefsX 
    {
        public static string TransformKey(string key)
        {
            // In the editor "score" becomes "editor-score", so play sessions in the editor don't
            // overwrite a build's values under the same name.
            if (Application.isEditor) return "editor-" + key;
            else return key;
        }

        #region Raw PlayerPrefs interface
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(TransformKey(key));
        }

        /// <summary>
        /// Removes the key of a PlayerPref variable (the variable and its contents cease to exist).
        /// </summary>
        /// <param name="key">Key.</param>
        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(TransformKey(key));
        }

        /// <summary>
        /// Removes all PlayerPref variables (all variables and contents cease to exist).
        /// </summary>
        public static void DeleteAll()
        {
            // No key passes through TransformKey here, so every stored key is cleared, prefixed or
            // not.
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Writes all modified preferences to disk.
        /// </summary>
        public static void Save()
        {
            PlayerPrefs.Save();
        }
        #endregion

        #region String interface
        public static void SetString(string key, string value)
        {
            key = TransformKey(key);

            PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key)
        {
            key = TransformKey(key);

            // PlayerPrefs returns an empty string for a missing key; GetProtectedString treats
            // that as absent.
            string result = PlayerPrefs.GetString(key);

            return result;
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(TransformKey(key), defaultValue);
        }
        #endregion

        #region Integer interface
        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(TransformKey(key), value);
        }

        public static int GetInt(string key)
        {
            // A missing key reads as 0.
            return PlayerPrefs.GetInt(TransformKey(key));
        }
        
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(TransformKey(key), defaultValue);
        }
        #endregion

        #region Float interface
        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(TransformKey(key), value);
        }

        public static float GetFloat(string key)
        {
            return PlayerPrefs.GetFloat(TransformKey(key));
        }
        
        public static float GetFloat(string key, float defaultValue)
        {
            return PlayerPrefs.GetFloat(TransformKey(key), defaultValue);
        }
        #endregion

        #region Bool interface

        public static void SetBool(string key, bool booleanValue) 
        {
            SetInt(key, booleanValue ? 1 : 0);
        }
        
        public static bool GetBool(string key) 
        {
            // Only a stored 1 reads true; 2, 0 or a missing key all read false.
            return GetInt(key) == 1 ? true : false;
        }
        
        public static bool GetBool(string key, bool defaultValue) 
        {
            // The HasKey check is needed because GetBool alone cannot tell a missing key from a
            // stored false.
            if (HasKey(key)) 
            {
                return GetBool(key);
            }
            return defaultValue;
        }
        #endregion
    
        #region Other
        /// <summary>
        /// Get the value of a PlayerPref, based on a type.
        /// </summary>
        /// <param name="key">PlayerPref key</param>
        /// <param name="type">Variable type, e.g. typeof(string) or typeof(int)</param>
        public static object GetValue(string key, System.Type type)
        {
            // Stays null when the key is missing or when the type is not bool, int, float, double
            // or string.
            object result = null;
            if (HasKey(key)) 
            {
                if (type == typeof(bool)) 
                {
                    result = GetBool(key);
                }
                else if (type == typeof(int)) 
                {
                    result = GetInt(key);
                }
                else if (type == typeof(float)) 
                {
                    result = GetFloat(key);
                }
                else if (type == typeof(double)) 
                {
                    // Doubles round-trip through float, so 0.1 comes back as about
                    // 0.100000001490116.
                    result = System.Convert.ToDouble(GetFloat(key));
                }
                else if (type == typeof(string)) 
                {
                    result = GetString(key);
                }
            }
            return result;
        }

        public static void SetValue(string key, object value)
        {
            if (value is bool) 
            {
                SetBool(key, (bool)value);
            } 
            else if (value is int) 
            {
                SetInt(key, (int)value);
            } 
            else if (value is float) 
            {
                SetFloat(key, (float)value);
            } 
            else if (value is double) 
            {
                // Narrowed to float: precision is lost, and values beyond the float range become
                // infinity.
                SetFloat(key, System.Convert.ToSingle((double)value));
            } 
			else if (value is string) 
			{
				SetString(key, (string)value);
			}
			else
			{
				// Any primitive types can be handled with .ToString()
				SetString(key, value.ToString());
			}
        }

        #endregion

        public static string GetProtectedString(string key, string defaultValue)
        {
            // A missing key and an empty stored string both lead to defaultValue. If decryption
            // fails, the stored text itself is returned.
            string obfuscatedValue = GetString(key);
            if (!string.IsNullOrEmpty(obfuscatedValue)) {
                MyObfuscator obfuscator = new MyObfuscator();
                return obfuscator.Unobfuscate(obfuscatedValue, key);
            } else {
                return defaultValue;
            }
        }

        public static void SetProtectedString(string key, string value)
        {
            MyObfuscator obfuscator = new MyObfuscator();
            // For null or empty input, or when encryption fails, the plain value is what gets
            // stored.
            string obfuscatedValue = obfuscator.Obfuscate(value, key);
            SetString(key, obfuscatedValue);
        }

        public static int GetProtectedInt(string key, int defaultValue)
        {
            int result = defaultValue;
            string valueStr = GetProtectedString(key, null);
            if (!string.IsNullOrEmpty(valueStr)) {
                // When the text is not a valid int, TryParse sets result to 0, not to
                // defaultValue: a stored "abc" gives 0.
                int.TryParse(valueStr, out result);
            }

            return result;
        }

        public static void SetProtectedInt(string key, int value)
        {
            string valueStr = value.ToString();
            SetProtectedString(key, valueStr);
        }
    }

}

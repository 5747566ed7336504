using UnityEngine;

namespace Handelabra
{
    /// <summary>
    /// Secure storage of small values (purchase caches), kept obfuscated in the player preferences under the application's service name.
    /// </summary>
    public static class KeyChain
    {
        private static string _service;

        public static void Initialize()
        {
            _service = Application.identifier;
            Debug.Log("KeyChain initialized for " + _service);
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefsX.GetProtectedString(ServiceKey(key), defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefsX.SetProtectedString(ServiceKey(key), value);
        }

        private static string ServiceKey(string key)
        {
            // Initialization is lazy, so reads and writes before Initialize still use the
            // application identifier.
            if (_service == null)
            {
                Initialize();
            }
            // Under identifier "a.b", key "x" is stored as "a.b.x", and the value is kept
            // protected by PlayerPrefsX.
            return _service + "." + key;
        }
    }
}

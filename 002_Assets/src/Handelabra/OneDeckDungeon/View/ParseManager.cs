/*
 * Keeps one Parse setup object that survives scene loads. The private Instance property creates it
 * on first use, and its Awake runs during AddComponent. Awake drops duplicates, deletes a
 * Parse.settings file that cannot be read or parsed, registers NewsItem and attaches
 * ParseInitializeBehaviour with the server settings.
 */
using Boomlagoon.JSON;
using Parse;
using System;
using System.IO;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class ParseManager : MonoBehaviour
    {
		const string ParseServerURL = "https://parseapi.back4app.com/";
		const string ParseApplicationID = "YOUR_PARSE_APPLICATION_ID";
		const string ParseDotNetKey = "YOUR_PARSE_DOTNET_KEY";

		[NonSerialized]
		private static ParseManager s_instance;

		[NonSerialized]
		private bool m_bInitialized;

		private static ParseManager Instance
		{
			// AddComponent on a new active object runs Awake at once, and Awake sets s_instance.
			// Reading Initialized therefore creates and sets up the manager.
			get => s_instance ?? new GameObject("ParseManager").AddComponent<ParseManager>();
		}

		public static bool Initialized
		{
			get
			{
				return Instance.m_bInitialized;
			}
		}

		void Awake()
		{
			if (s_instance != null)
			{
				// A second copy destroys itself, so only the first instance sets up Parse.
				Destroy(gameObject);
				return;
			}

			s_instance = this;

			DontDestroyOnLoad(gameObject);

			// Handle cases where aplication has been upgraded.
			string parseSettingsFile = Path.Combine(Application.persistentDataPath, "Parse.settings");
			if (File.Exists(parseSettingsFile))
			{
				bool bDeleteFile = false;

				try
				{
					string fileContents = File.ReadAllText(parseSettingsFile);

					JSONObject o = JSONObject.Parse(fileContents);
					if (o == null)
					{
						// A null parse result or an exception marks the file for deletion. A
						// failed delete is only logged.
						bDeleteFile = true;
					}
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					bDeleteFile = true;
				}

				if (bDeleteFile)
				{
					try
					{
						File.Delete(parseSettingsFile);
					}
					catch (System.Exception e)
					{
						Debug.LogException(e);
					}
				}
			}

			// Register the news item subclass with Parse.
			ParseObject.RegisterSubclass<NewsItem>();

			// Temporarily disable game object before adding Parse.unity's custom behaviour to game object
			gameObject.SetActive(false);
			ParseInitializeBehaviour pib = gameObject.AddComponent<ParseInitializeBehaviour>();
			pib.applicationID = ParseApplicationID;
			pib.dotnetKey = ParseDotNetKey;
			pib.serverURL = ParseServerURL;

			// Then enable it
			gameObject.SetActive(true);
			m_bInitialized = true;
		}

		public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
		{
			// Unix timestamp is seconds past epoch
			DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			// The result is in UTC. For example, 86400 seconds gives one day past the epoch.
			dateTime = dateTime.AddSeconds(unixTimeStamp);
			return dateTime;
		}
	}
}

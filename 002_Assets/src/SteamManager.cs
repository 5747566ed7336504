using UnityEngine;

using Steamworks;
using Debug=UnityEngine.Debug;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	static SteamManager s_instance;
	static bool s_EverInitialized = false;

	bool m_bInitialized = false;
	
	static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			else
				return s_instance;
		}
	}

	public static bool Initialized
	{
		get {
			return Instance.m_bInitialized;
		}
	}

	void Awake()
	{
		// Only one SteamManager at a time.
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;

		if (s_EverInitialized)
		{
			// SteamAPI.Init can't be called again after the API has been shut down.
			throw new System.Exception("Tried to initialize the SteamAPI twice in one session!");
		}

		DontDestroyOnLoad(gameObject);

		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized)
		{
			Debug.LogWarning("[Steamworks.NET] SteamAPI.Init() failed: Steam is not running or not signed in.", this);
			return;
		}

		s_EverInitialized = true;
	}

	void Update()
	{
		if (!m_bInitialized)
		{
			return;
		}

		// Run the Steam client callbacks.
		SteamAPI.RunCallbacks();
	}
}

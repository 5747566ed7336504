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
}

/*
 * Keeps one static instance that carries the game-over action and campaign to the screen that
 * reads them, with flags that stop results from being recorded twice when that screen starts
 * again.
 */
using System;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
	public class EndGameDataContainer : MonoBehaviour
	{
		public static EndGameDataContainer Instance { get; private set; }
		
		[NonSerialized] public GameOverAction GameOverAction;

		[NonSerialized] public Campaign Campaign;

		public bool SocialRecorded;
		public bool ChecklistsRecorded;
		
		public static EndGameDataContainer CreateInstance(bool dontDestroy = false)
		{
			if (Instance != null)
			{
				Destroy(Instance.gameObject);
				Instance = null;
			}
			
			var go = new GameObject("EndGameDataContainer");
			Instance = go.AddComponent<EndGameDataContainer>();

			if (dontDestroy)
			{
				DontDestroyOnLoad(go);
			}

			return Instance;
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			// Destroy runs later in the frame, so this check stops a replaced instance from
			// clearing the newer one.
			if (this == Instance)
			{
				Instance = null;
			}
		}
	}
}

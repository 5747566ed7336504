/*
 * Rewrites its own TextMeshPro label once in Awake through TextHelper.ReplaceTemplates, tinting
 * template sprites with SymbolColor as hex. Text set later is not processed.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class TemplateReplacer : MonoBehaviour
	{
		public Color SymbolColor = Color.white;
		
		private void Awake()
		{
			TextMeshProUGUI label = GetComponent<TextMeshProUGUI>();
			label.text = TextHelper.ReplaceTemplates(label.text, HexColor.RGBToHex(SymbolColor));
		}
	}
}

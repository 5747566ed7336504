/*
 * Dims every die in DiceBoxToDim while the pointer is over this object, and restores them when it
 * leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Handelabra.OneDeckDungeon.View
{
	public class DiceDimmer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public DiceBox DiceBoxToDim;

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			DiceBoxToDim.DimAllDice(true);
		}
		public virtual void OnPointerExit(PointerEventData eventData)
		{
			DiceBoxToDim.DimAllDice(false);
		}
	}
}

using UnityEngine.EventSystems;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
	/// <summary>
	/// Componenent that allows for mouse tooltips.
	/// </summary>
    public class TooltipHelper: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
		public GameObject Tooltip;

		// enter/exit on pointer events to toggle visibility on
		public void OnPointerEnter(PointerEventData eventData)
        {
			// do not show tool tips when dragging dice
			if (GameDie.DieBeingDragged == null)
				Invoke("ShowTooltip", 0.5f);
        }

        /// <summary>
        /// Hiding also cancels a pending show, so a quick pass over the element never shows the
        /// tooltip.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
			HideTooltip();
		}

		// methods to enable and disable tooltip
		public void ShowTooltip()
        {
			Tooltip.SetActive(true);
        }

		public void HideTooltip()
        {
			Tooltip.SetActive(false);
			CancelInvoke("ShowTooltip");
        }
    }
}

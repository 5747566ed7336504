using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// A toggle that also reports a double click (used to show a card in full).
    /// </summary>
    public class DoubleClickToggle : Toggle
    {
        public UnityEvent OnDoubleClick = new UnityEvent();

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.clickCount == 2)
            {
                OnDoubleClick.Invoke();
            }
            else
            {
                base.OnPointerClick(eventData);
            }
        }
    }
}

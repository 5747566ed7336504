using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// A place of the UI a die can be dropped on (a challenge box, a skill, the heroic die converter).
    /// It hears the drags of the dice boxes it observes.
    /// While a die is dragged over it and it can use that die, the die is its possible die; the subclasses
    /// place it when the drag ends.
    /// </summary>
    public abstract class DieTarget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public HighlightImage HighlightImage;
        public RectTransform PlacedDieOrigin;
        public float PlacedDieScale = 0.75f;

        [NonSerialized]
        protected GameDie _possibleDie;
        [NonSerialized]
        protected Vector3 _originalDieScale = Vector3.one;
        [NonSerialized]
        private bool _pointerInside;

        protected abstract bool CanUseDie(GameDie die);

        protected virtual void OnDieDragStart(GameDie die, bool dieIsLocked)
        {
            // Each drag start forgets the previous possible die. The box's die scale is kept so
            // the die's size can be restored.
            _possibleDie = null;
            if (die.DiceBox != null)
            {
                _originalDieScale = Vector3.one * die.DiceBox.DieScale;
            }
        }

        protected virtual void OnDieDragged(GameDie die, bool dieIsLocked)
        {
            // Locked dice never become or stop being the possible die.
            if (dieIsLocked)
            {
                return;
            }
            // The pointer flag comes from this target's own pointer events, so a die is possible
            // only while the pointer is over the target and it can use the die.
            if (_pointerInside && CanUseDie(die))
            {
                _possibleDie = die;
            }
            else if (_possibleDie == die)
            {
                _possibleDie = null;
            }
        }

        protected virtual void OnDieDragEnd(GameDie die, bool dieIsLocked)
        {
            // At drag end, the possible die is kept only if the pointer is still over the target
            // and the target can still use the die.
            if (!dieIsLocked && _possibleDie == die && !(_pointerInside && CanUseDie(die)))
            {
                _possibleDie = null;
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            _pointerInside = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            _pointerInside = false;
        }

        public void ObserveDiceBox(DiceBox diceBox)
        {
            // Each call adds listeners. Pair it with StopObservingDiceBox for the same box.
            diceBox.OnDieDragStart.AddListener(OnDieDragStart);
            diceBox.OnDieDragged.AddListener(OnDieDragged);
            diceBox.OnDieDragEnd.AddListener(OnDieDragEnd);
        }

        public void StopObservingDiceBox(DiceBox diceBox)
        {
            diceBox.OnDieDragStart.RemoveListener(OnDieDragStart);
            diceBox.OnDieDragged.RemoveListener(OnDieDragged);
            diceBox.OnDieDragEnd.RemoveListener(OnDieDragEnd);
        }

        public void ObserveDiceBoxes(IEnumerable<DiceBox> diceBoxes)
        {
            foreach (var diceBox in diceBoxes)
            {
                ObserveDiceBox(diceBox);
            }
        }

        public void StopObservingDiceBoxes(IEnumerable<DiceBox> diceBoxes)
        {
            foreach (var diceBox in diceBoxes)
            {
                StopObservingDiceBox(diceBox);
            }
        }
    }
}

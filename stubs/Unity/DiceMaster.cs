// Stand-in for the DiceMaster plugin's physical dice: no physics runs, so a die shows a face picked at random once it is read, and keeps it.
using UnityEngine;
using UnityEngine.Events;

namespace DiceMaster
{
    public class DiceNumberEvent : UnityEvent<Dice, int>
    {
    }

    public class Dice : MonoBehaviour
    {
        public Rigidbody rb;
        public Collider Collider;
        public DiceNumberEvent onShowNumber = new DiceNumberEvent();

        private int _number;

        public int GetShownNumber()
        {
            if (_number == 0)
            {
                _number = Random.Range(1, 7);
            }
            return _number;
        }

        public int GetLastNumber()
        {
            return GetShownNumber();
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.Events;

namespace DiceMaster
{
    /// <summary>
    /// Tells which number a die settled on after a roll (0 when it fell off the table).
    /// </summary>
    [Serializable]
    public class DiceNumberEvent : UnityEvent<Dice, int>
    {
    }

    /// <summary>
    /// A physical six-sided die: rolls with its rigidbody and reads the face that ends up on top.
    /// </summary>
    public class Dice : MonoBehaviour
    {
        // One marker per face, in face order (Faces[0] sits on the face showing 1).
        public Transform[] Faces;
        public Rigidbody rb;
        public Collider Collider;
        public DiceNumberEvent onShowNumber = new DiceNumberEvent();

        // Below this height the die has left the table.
        public float FellOffHeight = -2f;
        public float SettleSpeed = 0.05f;
        public float SettleTime = 0.3f;

        [NonSerialized]
        private int _lastNumber;
        [NonSerialized]
        private float _stillTime;
        [NonSerialized]
        private bool _reported;

        void Awake()
        {
            if (rb == null)
            {
                rb = GetComponent<Rigidbody>();
            }
            if (Collider == null)
            {
                Collider = GetComponent<Collider>();
            }
        }

        void Update()
        {
            if (rb == null || rb.isKinematic)
            {
                _stillTime = 0f;
                _reported = false;
                return;
            }

            bool still = rb.velocity.magnitude < SettleSpeed && rb.angularVelocity.magnitude < SettleSpeed;
            if (!still)
            {
                _stillTime = 0f;
                _reported = false;
                return;
            }

            _stillTime += Time.deltaTime;
            if (!_reported && _stillTime >= SettleTime)
            {
                _reported = true;
                int number = transform.position.y < FellOffHeight ? 0 : GetShownNumber();
                Debug.Log("Die settled on " + number, this);
                onShowNumber.Invoke(this, number);
            }
        }

        /// <summary>
        /// Reads the number on the face that points up now, and remembers it.
        /// </summary>
        public int GetShownNumber()
        {
            int best = 0;
            float bestHeight = float.MinValue;
            for (int i = 0; i < Faces.Length; i++)
            {
                float height = Faces[i].position.y;
                if (height > bestHeight)
                {
                    bestHeight = height;
                    best = i + 1;
                }
            }
            _lastNumber = best;
            return best;
        }

        /// <summary>
        /// The number read when the die last settled, or the one on top now if it never has.
        /// </summary>
        public int GetLastNumber()
        {
            return _lastNumber > 0 ? _lastNumber : GetShownNumber();
        }
    }
}

/*
 * Shows a tutorial goal's title in a TextMeshPro label and forwards clicks to a callback.
 * Configure sets both, Clear empties both, and Clicked does nothing while no callback is set.
 */
using System;
using UnityEngine;
using TMPro;

namespace Handelabra.OneDeckDungeon.View
{
    public class TutorialGoalBox : MonoBehaviour
    {
        public TextMeshProUGUI TitleLabel;

        Action _callback;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void Clear()
        {
            TitleLabel.text = null;
            _callback = null;
        }

        public void Configure(TutorialGoal goal, Action clickedCallback)
        {
            TitleLabel.text = TextHelper.ReplaceTemplates(goal.Title, null);
            _callback = clickedCallback;
        }

        public void Clicked()
        {
            if (_callback != null)
            {
                _callback.Invoke();
            }
        }
    }
}

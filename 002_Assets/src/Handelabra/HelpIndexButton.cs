/*
 * Help index entry: ConfigureWithSection shows a section's title and stores a callback, and
 * Clicked runs that callback only if one has been configured.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra
{
    public class HelpIndexButton : MonoBehaviour
    {
        public TextMeshProUGUI TitleLabel;
        private Action _clickHandler;

        public void ConfigureWithSection(HelpSection section, Action clickHandler)
        {
            TitleLabel.text = section.Title;
            _clickHandler = clickHandler;
        }

        public void Clicked()
        {
            if (_clickHandler != null)
            {
                _clickHandler();
            }
        }
    }
}

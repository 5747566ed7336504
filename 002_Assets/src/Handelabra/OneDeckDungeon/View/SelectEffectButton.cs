/*
 * Binds one button to an effect choice: the label shows the choice's text after template
 * replacement, and a click passes the choice to the completion handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectEffectButton : MonoBehaviour
    {
        public Button Button;
        public TextMeshProUGUI Label;

        public void Configure(EffectChoice choice, Action<EffectChoice> completionHandler)
        {
            Label.text = TextHelper.ReplaceTemplates(choice.OutputString, null);
            
            // Drops earlier handlers so a reconfigured button reports only its latest choice.
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(() =>
            {
                completionHandler(choice);
            });
        }
    }
}

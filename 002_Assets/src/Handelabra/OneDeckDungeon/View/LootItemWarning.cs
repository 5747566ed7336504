/*
 * Shows or hides a warning about heroes who already hold the maximum number of items, naming the
 * hero or saying both.
 */
using TMPro;
using DG.Tweening;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Handelabra;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class LootItemWarning : MonoBehaviour
    {
        public TextMeshProUGUI Label;

        public void Configure(GameController gc)
        {
            var heroesAtMaxItems = gc.HeroCardControllers.Where(h => gc.HasMaximumNumberOfItems(h));

            // Hidden when no hero is at the limit. Exactly two at the limit give the combined
            // message; otherwise the first matching hero's Title is used.
            if (heroesAtMaxItems.Count() > 0)
            {
                gameObject.SetActive(true);

                // determine who the hero(es) is/are
                if (heroesAtMaxItems.Count() == 2)
                {
                    Label.text = "Both heroes are at their item limit.";
                }
                else
                {
                    string heroName = heroesAtMaxItems.First().Title;
                    Label.text = string.Format("{0} is at their item limit.", heroName);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}

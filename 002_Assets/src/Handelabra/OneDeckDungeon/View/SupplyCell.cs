/*
 * Shows one supply count from a location: the number of dice of this cell's die type, the potion
 * tokens or the poison tokens.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Linq;

namespace Handelabra.OneDeckDungeon.View
{
    public class SupplyCell : MonoBehaviour
    {
        public void Configure(LocationController location)
        {
            int num = 0;
            // Flags are checked in the order die, potion, poison, and the first one set wins; with
            // none set the label shows 0.
            if (this.IsDie)
            {
                // For example, if the location holds three dice and two have this cell's DieType,
                // the label reads 2.
                num = (from d in location.Dice
                       where d.DieType == this.DieType
                       select d).Count<Die>();
            }
            else if (this.IsPotion)
            {
                num = location.PotionTokens;
            }
            else if (this.IsPoison)
            {
                num = location.PoisonTokens;
            }
            this.Label.text = num.ToString();
        }

        public TextMeshProUGUI Label;

        public Button Button;

        public bool IsPotion;

        public bool IsPoison;

        public bool IsDie;

        public DieType DieType;
    }
}

/*
 * Lays out one HeroPanel per hero from a fixed pool and answers lookups from other view code for a
 * hero's panel, skill view, heroic feat view or item view. Configure must run first: it activates
 * and binds the first panels, one per hero. ActiveHeroPanels, which AddStoredDice, FindSkillView
 * and RefreshSkillViews use, then yields only panels that are active and have a hero card.
 * AddStoredDice spawns die views for dice already sitting in heroic-feat storage or skill payment
 * locations, skipping any that the dice box already shows.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Controller;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Represents the heroes panel.
    /// </summary>
    public class HeroesPanel : MonoBehaviour 
	{
		/// <summary>
		/// The pool's length caps how many heroes Configure can show, since hero i uses
		/// HeroPanels[i].
		/// </summary>
		public HeroPanel[] HeroPanels;

		public float MultiHeroPortraitSpacerHeight;
		public float MultiHeroDamageTokenOffset;

		// Properties
		public IEnumerable<HeroPanel> ActiveHeroPanels
		{
			// Filtering on activeSelf skips panels hidden by Configure, even if they are still
			// bound to a hero.
			get { return HeroPanels.Where(h => h.gameObject.activeSelf && h.HeroCard != null); }
		}

		// Methods
		// Use this for initialization
		void Start () 
		{
		}
	
		// Update is called once per frame
		void Update () {
		
		}
	
		public void Configure(IEnumerable<HeroCardController> heroes)
		{
			// Reset all panels
			foreach(HeroPanel panel in HeroPanels)
			{
				// Everything is hidden first so panels beyond the hero count stay off, e.g. one
				// hero with four panels leaves three hidden.
				panel.gameObject.SetActive(false);
			}

			// Update active panels
			for(int i = 0; i < heroes.Count(); i ++)
			{
				HeroCardController hero = heroes.ElementAt(i);

				HeroPanel panel = HeroPanels[i];
				panel.gameObject.SetActive(true);
				panel.Configure(hero, true);

                // With two or more heroes, each panel gets a shorter portrait spacer and a shifted
                // damage token area, so several panels fit in the same space.
                if (heroes.Count() > 1)
				{
					panel.PortraitSpacerLayoutElement.minHeight = MultiHeroPortraitSpacerHeight;
					panel.PortraitSpacerLayoutElement.preferredHeight = MultiHeroPortraitSpacerHeight;

					var offsetMin = panel.DamageTokenParent.offsetMin;
					offsetMin.x = MultiHeroDamageTokenOffset;
					panel.DamageTokenParent.offsetMin = offsetMin;
				}
			}
		}

		public void AddStoredDice()
		{
			foreach(HeroPanel heroPanel in ActiveHeroPanels)
			{
				foreach (var storedDie in heroPanel.HeroCard.HeroicFeatController.Storage.Dice)
				{
					// Dice that already have a view are skipped with a warning, so calling this
					// twice does not duplicate them. New views are parented to the feat view,
					// scaled, and placed at that die's storage slot.
					if (heroPanel.DiceBox.FindDie(storedDie) == null)
					{
						var die = heroPanel.DiceBox.SpawnDieAt(storedDie, heroPanel.HeroicFeatView.GetComponent<RectTransform>());
						die.transform.localScale = Vector3.one * heroPanel.HeroicFeatView.StoredDieScale;
						die.transform.localPosition = heroPanel.HeroicFeatView.GetStoredDieLocation(storedDie, heroPanel.DiceBox);
					}
					else
                    {
						Debug.LogWarning("AddStoredDice trying to add heroic feat die again: " + storedDie);
					}
				}

				foreach (var skillController in heroPanel.HeroCard.SkillControllers)
				{
					foreach (var locationDie in skillController.PaymentLocation.Dice)
					{
						if (heroPanel.DiceBox.FindDie(locationDie) == null)
						{
							// Payment dice go onto the matching skill view the same way;
							// FindSkillView searches all active panels, not just this hero's.
							var skillView = FindSkillView(skillController);

							var die = heroPanel.DiceBox.SpawnDieAt(locationDie, skillView.GetComponent<RectTransform>());
							die.transform.localScale = Vector3.one * skillView.PlacedDieScale;
							die.transform.localPosition = skillView.GetPlacedDieLocation(locationDie, heroPanel.DiceBox);
						}
						else
						{
							Debug.LogWarning("AddStoredDice trying to add skill payment die again: " + locationDie);
						}
					}
				}
			}
			
		}

		public HeroPanel FindHeroPanel(HeroCardController hero)
        {
			// Searches every panel, active or not, and returns null when no panel holds this hero.
			var heroPanel = HeroPanels.Where(v => v.HeroCard == hero).FirstOrDefault();
			return heroPanel;
		}

		public SkillView FindHeroicFeatView(HeroicFeatController feat)
		{
			SkillView result = null;

			var heroPanel = FindHeroPanel(feat.OwnerHeroCardController);
			if (heroPanel != null)
            {
				result = heroPanel.HeroicFeatView;
			}
			
			return result;
		}

		public SkillView FindSkillView(SkillController skill)
		{
			SkillView skillView = null;

			foreach (HeroPanel heroPanel in ActiveHeroPanels)
			{
				// The first match wins; if no active panel owns the skill, the result is null and
				// a warning is logged.
				skillView = heroPanel.SkillViews.Where(v => v.Controller == skill).FirstOrDefault();
				if (skillView != null)
                {
					break;
				}
			}

			if (skillView == null)
            {
				Debug.LogWarning("Could not find hero that owns skill view: " + skill);
            }

			return skillView;
		}

		public ItemView FindItemView(HeroCardController hero, Item kind)
		{
			ItemView itemView = null;

			var heroPanel = FindHeroPanel(hero);

			if(heroPanel != null)
			{
				// Stays null when the hero has no panel.
				itemView = heroPanel.GetItemView(kind);
			}

			return itemView;
		}

		public void RefreshSkillViews()
		{
			foreach(HeroPanel panel in ActiveHeroPanels)
			{
				panel.RefreshSkillViews();
			}
		}

	}
}

/*
 * Builds a warning for a loot encounter card, shown only when something keeps its reward from
 * being fully useful. For a skill reward it collects one sentence per reason: heroes at the skill
 * limit, heroes who already know the skill, and heroes who can never use it. It joins these with
 * spaces. For a potion reward it warns when the potion is already identified. The object is
 * activated or hidden to match, so a caller only needs to call Configure with the card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class LootSkillWarning : MonoBehaviour
    {
        public TextMeshProUGUI Label;

        public void Configure(EncounterCardController card)
        {
            GameController gc = card.GameController;

            // Cards with neither a skill nor a potion reward leave the object's active state and
            // label unchanged.
            if (card.HasSkillReward)
            {
                List<string> reasons = new List<string>();

                IEnumerable<HeroCardController> atLimitHeroes = gc.HeroCardControllers.Where(h => gc.HasMaximumNumberOfSkills(h));
                if (atLimitHeroes.Count() > 0)
                {
                    // A count of exactly two gives the combined sentence; any other nonzero count
                    // names only the first matching hero.
                    if (atLimitHeroes.Count() == 2)
                    {
                        reasons.Add("Both heroes are at their skill limit.");
                    }
                    else
                    {
                        string heroTitle = atLimitHeroes.First().Title;
                        reasons.Add(string.Format("{0} is at their skill limit.", heroTitle));
                    }
                }

                IEnumerable<HeroCardController> heroesWithSkill = gc.HeroCardControllers.Where(h => h.HasSkill(card.SkillController.Identifier));
                foreach (HeroCardController heroWithSkill in heroesWithSkill)
                {
                    reasons.Add(string.Format("{0} already knows this skill.", heroWithSkill.Title));
                }

                EffectController effect = null;
                IEnumerable<HeroCardController> otherHeroes = gc.HeroCardControllers.Where(h => !gc.CanHeroEverUseSkill(h, card.SkillController, out effect));
                foreach (HeroCardController otherHero in otherHeroes)
                {
                    // Heroes already reported as knowing the skill are skipped, so one hero gets
                    // at most one of these two reasons.
                    if (!heroesWithSkill.Contains(otherHero))
                    {
                        reasons.Add(string.Format(" {0} cannot use this skill.", otherHero.Title));
                    }
                }

                // The object is hidden when no reason was found.
                gameObject.SetActive(reasons.Count > 0);
                Label.text = reasons.ToRecursiveString(" ");
            }
            else if (card.HasPotionReward)
            {
                bool canPotionBeIdentified = !gc.IsPotionIdentified(card.PotionController.Identifier);
                gameObject.SetActive(!canPotionBeIdentified);
                Label.text = "This potion has already been identified.";
            }
        }
    }
}

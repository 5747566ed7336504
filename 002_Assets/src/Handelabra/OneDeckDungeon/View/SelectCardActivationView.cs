/*
 * Shows a card choice on different panels depending on SelectCardReason. Door choices go to the
 * exploration panel, with dimming only when discarding a door. Converting an item or skill to
 * experience configures each hero who owns one of the choices. Any other reason uses hero panels
 * only when every choice is a hero card; otherwise nothing is configured. Each callback gives the
 * chosen card to the activation and proceeds. Deactivate mirrors the switch to undo those panels
 * and dimming, while SetEnabled has no DiscardingDoor case, so that reason falls into its default
 * branch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class SelectCardActivationView : ActivationView
    {
        public ExplorationPanel ExplorationPanel;
        public HeroesPanel HeroesPanel;
        public DimmingPanel DimmingPanel;

        public override void Activate(Activation activation)
        {
            SelectCardActivation sca = activation as SelectCardActivation;
            Debug.Log("SelectCardActivationView reason: " + sca.SelectCardReason);
            switch (sca.SelectCardReason)
            {
                case SelectCardsReason.OpeningOrEnteringDoor:
                    // Opening or entering a door is shown without dimming, unlike discarding a
                    // door below.
                    ExplorationPanel.ConfigureWithSelectCardActivation(sca, delegate(CardController card)
                    {
                        sca.GiveInfo(card);

                        ProceedWithActivation(sca);
                    });
                    break;
                case SelectCardsReason.DiscardingDoor:
                    DimmingPanel.Show(true);
                    ExplorationPanel.ConfigureWithSelectCardActivation(sca, delegate(CardController card)
                    {
                        sca.GiveInfo(card);

                        ProceedWithActivation(sca);
                    });
                    break;
                case SelectCardsReason.ConvertingItemToExperience:
                case SelectCardsReason.ConvertingSkillToExperience:
                    // Each choice maps to the hero who owns its location, and Distinct drops
                    // repeats. A hero who owns both an item and a skill among the choices gets one
                    // panel configured, not two.
                    IEnumerable<HeroCardController> pingableHeroes = sca.CardChoices.Select(c => c.OwnerLocationController.OwnerHeroCardController).Distinct();
                    foreach(HeroCardController pingableHero in pingableHeroes)
                    {
                        HeroPanel panel = HeroesPanel.FindHeroPanel(pingableHero);
                        panel.ConfigureWithSelectCardActivation(sca, delegate(CardController card)
                        {
                            sca.GiveInfo(card);

                            // The activation passed in is the same object as sca.
                            ProceedWithActivation(activation);
                        });
                    }
                    DimmingPanel.Show(true);
                    break;
                default:
                    // All is true when CardChoices is empty; in that case only the dimming is
                    // shown.
                    if (sca.CardChoices.All(c => c.IsHero))
                    {
                        foreach (CardController choice in sca.CardChoices)
                        {
                            // ToHero is reached only after every choice has passed the IsHero test
                            // above.
                            HeroCardController heroChoice = choice.ToHero();
                            HeroPanel panel = HeroesPanel.FindHeroPanel(heroChoice);
                            panel.ConfigureWithSelectCardActivation(sca, delegate(CardController c)
                            {
                                sca.GiveInfo(c);

                                ProceedWithActivation(activation);
                            });
                        }
                        DimmingPanel.Show(true);
                    }
                    break;
            }
        }

        public override bool Deactivate(Activation activation)
        {
            SelectCardActivation sca = activation as SelectCardActivation;
            switch (sca.SelectCardReason)
            {
                case SelectCardsReason.OpeningOrEnteringDoor:
                    ExplorationPanel.Deactivate(sca);
                    break;
                case SelectCardsReason.DiscardingDoor:
                    ExplorationPanel.Deactivate(sca);
                    DimmingPanel.Hide(true);
                    break;
                case SelectCardsReason.ConvertingItemToExperience:
                case SelectCardsReason.ConvertingSkillToExperience:
                    // Rebuilt the same way as in Activate, so the same heroes are reached as long
                    // as CardChoices has not changed.
                    IEnumerable<HeroCardController> pingableHeroes = sca.CardChoices.Select(c => c.OwnerLocationController.OwnerHeroCardController).Distinct();
                    foreach (HeroCardController pingableHero in pingableHeroes)
                    {
                        HeroPanel panel = HeroesPanel.FindHeroPanel(pingableHero);
                        panel.DeactivateSelectCard(sca);
                    }
                    DimmingPanel.Hide(true);
                    break;
                default:
                    // Dimming is hidden under the same condition that showed it in Activate,
                    // keeping show and hide paired.
                    if (sca.CardChoices.All(c => c.IsHero))
                    {
                        foreach (CardController choice in sca.CardChoices)
                        {
                            HeroCardController heroChoice = choice.ToHero();
                            HeroPanel panel = HeroesPanel.FindHeroPanel(heroChoice);
                            panel.DeactivateSelectCard(sca);
                        }
                        DimmingPanel.Hide(true);
                    }
                    break;
            }

            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            SelectCardActivation sca = activation as SelectCardActivation;
            switch (sca.SelectCardReason)
            {
                case SelectCardsReason.OpeningOrEnteringDoor:
                    ExplorationPanel.UpdateActivationEnabled(sca);
                    break;
                case SelectCardsReason.ConvertingItemToExperience:
                case SelectCardsReason.ConvertingSkillToExperience:
                    IEnumerable<HeroCardController> pingableHeroes = sca.CardChoices.Select(c => c.OwnerLocationController.OwnerHeroCardController).Distinct();
                    foreach (HeroCardController pingableHero in pingableHeroes)
                    {
                        HeroPanel panel = HeroesPanel.FindHeroPanel(pingableHero);
                        panel.UpdateSelectCardEnabled(sca);
                    }
                    break;
                default:
                    // Only the all-hero case is refreshed here; any other reason that reaches
                    // default does nothing.
                    if (sca.CardChoices.All(c => c.IsHero))
                    {
                        foreach (CardController choice in sca.CardChoices)
                        {
                            HeroCardController heroChoice = choice.ToHero();
                            HeroPanel panel = HeroesPanel.FindHeroPanel(heroChoice);
                            // The returned flag is stored as wasEnabled. When enabling and that
                            // flag is false, the panel is configured again with a new callback, so
                            // the choice can still be made.
                            bool wasEnabled = panel.UpdateSelectCardEnabled(sca);
                            if (enabled && !wasEnabled)
                            {
                                panel.ConfigureWithSelectCardActivation(sca, delegate(CardController c)
                                {
                                    sca.GiveInfo(c);

                                    ProceedWithActivation(activation);
                                });
                            }
                        }
                    }
                    break;
            }
        }
    }
}

/*
 * Shows the heroic-die converter during a dice-to-heroic-die activation and returns the player's
 * chosen dice to the engine. Activate shows the converter and watches the active dice boxes only
 * when the activation is enabled. It then configures a callback that gives the chosen dice to the
 * activation before proceeding. Deactivate hides the converter, stops watching under the same
 * enabled test and cancels it, and SetEnabled starts or stops watching as the flag changes.
 */
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.View
{
    public class ConvertDiceToHeroicDieActivationView : ActivationView
    {
        public HeroicDieConverter HeroicDieConverter;

        public override void Activate(Activation activation)
        {
            ConvertDiceToHeroicDieActivation convert = activation as ConvertDiceToHeroicDieActivation;
            HeroicDieConverter.gameObject.SetActive(true);

            if (activation.IsEnabled)
            {
                HeroicDieConverter.ObserveDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
            }

            HeroicDieConverter.Configure(convert, delegate(IEnumerable<Die> dice)
            {
                convert.GiveInfo(dice);

                ProceedWithActivation(convert);
            });
        }

        public override bool Deactivate(Activation activation)
        {
            HeroicDieConverter.gameObject.SetActive(false);

            // This uses the same test as Activate, so watching stops only where it was started,
            // provided the flag did not change without SetEnabled running.
            if (activation.IsEnabled)
            {
                HeroicDieConverter.StopObservingDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
            }

            HeroicDieConverter.CancelActivation();

            return true;
        }

        public override void SetEnabled(Activation activation, bool enabled)
        {
            if (enabled)
            {
                HeroicDieConverter.ObserveDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
            }
            else
            {
                HeroicDieConverter.StopObservingDiceBoxes(GameViewController.ActiveDiceBoxes.Values);
            }
        }
    }
}

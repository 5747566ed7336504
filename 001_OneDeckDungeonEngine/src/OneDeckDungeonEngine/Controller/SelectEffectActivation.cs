using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// An activation subclass for saying a player must select one effect from a list of effects.
    /// </summary>
	public class SelectEffectActivation : Activation
	{
		/// <summary>
		/// Enumerated more than once, by ToFriendlyString and IndexOf, so pass a collection that
		/// yields the same order each time.
		/// </summary>
		public IEnumerable<EffectChoice> EffectChoices { get; private set; }
		public EffectChoice SelectedEffectChoice { get; private set; }
		
		public SelectEffectActivation (GameController gameController,
			BaseController source,
			IEnumerable<HeroCardController> decisionMakers,
			IEnumerable<EffectChoice> effectChoices,
			Action<Activation> response)
			: base(gameController, source, decisionMakers, response, false, false, null)
		{
			this.EffectChoices = effectChoices;
		}
			
		/// <summary>
		/// Gives activation the information needed to ensure that, once the Proceed button is pressed
		/// it knows which effect was selected. 
		/// </summary>
		public void GiveInfo(EffectChoice effectChoice)
		{
			// Must be called before DoActivation. Without it, the activation only deactivates and
			// logs a warning.
			SelectedEffectChoice = effectChoice;
		}
		
		/// <summary>
		/// This activation deactivates itself and plays the response of SelectedEffectChoice
		/// </summary>
		public override void DoActivation ()
		{
			// Deactivates before the response runs, and does so even when no choice was given.
			DeactivateSelf();
			if (SelectedEffectChoice != null)
			{
				SelectedEffectChoice.Response();
			}
			else
			{
				Log.Warning("View called Proceed() but SelectedEffectChoice was not set. Was GiveInfo() called?");
			}
		}
		
		public override string ToFriendlyString ()
		{
			return EffectChoices.Select(ec => "\"" + ec.OutputString + "\"").ToCommaList(false, true);
		}
		
		/// <summary>
		/// Asks the source effect whether the given choice is limited by the dice available.
		/// </summary>
		public bool IsEffectLimitedByAvailableDice(EffectChoice effectChoice)
		{
			// effectChoice should be one of EffectChoices, since the source effect receives its
			// position in that list.
			return SourceEffectController.IsEffectLimitedByAvailableDice(this, EffectChoices.IndexOf(effectChoice));
		}
		
	}
}

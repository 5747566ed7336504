/*
 * Holds the party's choice among a peril's options. The view stores an index through GiveInfo, and
 * DoActivation applies it through SetPerilOption only when it is within range.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class PerilOptionsActivation : Activation
	{
		public PerilController PerilController { get; private set; }
		public IEnumerable<PerilOptionController> PerilOptionChoices { get { return PerilController.PerilOptionControllers; } }
		public int? SelectedPerilOptionIndex { get; private set; }

		public PerilOptionsActivation(GameController gameController, BaseController source,
			IEnumerable<HeroCardController> decisionMakers, PerilController perilController)
			:base(gameController, source, decisionMakers, null, false, false, null)
		{
			PerilController = perilController;
		}

		public void GiveInfo(int perilOptionIndex)
		{
			// No range check here; DoActivation checks the index.
			SelectedPerilOptionIndex = perilOptionIndex;
		}

		public override void DoActivation()
		{
			// For example, with three options, index 2 proceeds and index 3 only logs. The
			// activation is deactivated only on a valid choice, so an invalid one leaves it active
			// for another try.
			if (SelectedPerilOptionIndex.HasValue && SelectedPerilOptionIndex.Value < PerilOptionChoices.Count()) {
				DeactivateAll(true);
				SetPerilOption(PerilController, SelectedPerilOptionIndex.Value);
			} else {
				Log.Warning("View tried to called PerilOptionActivation.Proceed() while the SelectedPerilOption was either null or invalid. Was GiveInfo() called correctly?");
			}
		}

		public override string ToFriendlyString()
		{
			return "Peril to overcome: " + PerilOptionChoices.ToCommaList(false, false, null, (p) => p.ToFriendlyString());
		}
	}
}

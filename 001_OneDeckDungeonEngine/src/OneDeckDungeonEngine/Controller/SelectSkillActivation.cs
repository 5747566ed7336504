using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	/// <summary>
	/// Offers a set of skills and records the one the player picks.
	/// </summary>
	public class SelectSkillActivation : Activation
    {

		/// <summary>
		/// The skill choices available to the selecting player in this activation.
		/// </summary>
		public IEnumerable<SkillController> SkillChoices { get; private set; }

		/// <summary>
		/// The reason that the player is being asked to select a skill.  The reason is described in the SelectSkillActivation.ToFriendlyString() override.
		/// </summary>
		public SelectSkillReason SelectSkillReason { get; private set; }

		/// <summary>
		/// The player selected one of the skill options, or null if not selected yet.
		/// </summary>
		public SkillController SelectedSkill { get; private set; }

		public SelectSkillActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, IEnumerable<SkillController> skillChoices, SelectSkillReason reason, Action<Activation> response)
			: base(gameController, source, decisionMakers, response, false, true, null)
		{
			this.SkillChoices = skillChoices;
			this.SelectSkillReason = reason;
		}

        /// <summary>
        /// Records the skill that the player selected.  Call this after the player has made a choice in order to further resolve the activation.
        /// </summary>
		public void GiveInfo(SkillController selectedSkill)
		{
			// selectedSkill must be non-null, because the warning message reads its Title. A skill
			// that is not among the choices leaves SelectedSkill as it was.
			if(!SkillChoices.Contains(selectedSkill))
			{
				Log.Warning("View called SelectSkillActivation.GiveInfo(" + selectedSkill.Title + "), however that is not among the SkillChoices: " + SkillChoices.ToCommaList());
				return;
			}
			// Later valid calls replace the earlier selection.
			this.SelectedSkill = selectedSkill;
		}

		public override void DoActivation()
		{
			// Only deactivates. SelectedSkill must be set through GiveInfo beforehand.
			DeactivateSelf();
		}

		public override string ToFriendlyString()
		{
			switch(this.SelectSkillReason)
			{
				case SelectSkillReason.UseSkillWithoutPaying:
					return "Select skill to use without paying: " + SkillChoices.Select(s => s.Title).ToCommaList();
				// Reasons that have no case produce warning text instead of an exception.
				default:
					return "WARNING: Unknown SelectSkillReason: " + SelectSkillReason;
			}
		}
		//end class
	}
	//end namespace
}

using System;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    /// <summary>
    /// A choice that is given in a Select Effect Activation. See SelectEffectActivation class for more details.
    /// </summary>
	public class EffectChoice
	{
		//The text that's written on the button on the interface.
		public string OutputString { get; private set; }
		
		//The event that is played if this choice was selected.
		public Action Response { get; private set; }
		
		//The index of the choice, used by the interfaces for other purposes
		public int ChoiceIndex { get; private set; }
		
		/// <summary>
		/// response must be non-null, since SelectEffectActivation invokes it without a check.
		/// </summary>
		public EffectChoice(string outputString, Action response, int choiceIndex)
		{
			OutputString = outputString;
			
			Response = response;
			
			ChoiceIndex = choiceIndex;
		}
	}
}

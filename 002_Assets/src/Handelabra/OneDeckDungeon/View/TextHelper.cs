using System;
using System.Text.RegularExpressions;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class TextHelper
    {
		/// <summary>
		/// The evaluator also turns any-case "{br}" into a newline. Braces containing other text
		/// become sprites tinted with hexColor.
		/// </summary>
		public static string ReplaceTemplates(string text, string hexColor = null)
		{
			const string macthing = "{.*?}";		// {} with any characters in between, ? means lazy
			// matches a pair of { } containing any characters in between
			// this technique does not handle multiple {{ }} in one input

			// default to white-ish
			if (hexColor == null)
				hexColor = "FFFFFF";

			// check for newline replacements
			text = text.Replace("{BR}", Environment.NewLine);

			// replace styles for bold
			text = text.Replace("[b]", "<style=\"N\">")
				.Replace("[/b]", "</style>");

			// for each match, replace template with sprite
			MatchEvaluator myEvaluator = new MatchEvaluator(match =>
			{
				string templateName = match.Value.Trim(new Char[] { '{', '}' });
				if (templateName.ToLower() == "br")
					return Environment.NewLine;

				return "<sprite name=\"" + templateName + "\" color=#" + hexColor + ">";
			});

			// replace any {} with matching sprite
			string newString = System.Text.RegularExpressions.Regex.Replace(text, macthing, myEvaluator);

			// mobile edits double-text, only if it is a mobile platform
			if (Application.isMobilePlatform)
			{
				// mobile replace double-text now
				newString = newString.Replace("right click ", "double tap ")
					.Replace("right clicked ", "double tapped ")
					.Replace("Right click ", "Double tap ");

				newString = newString.Replace("hover over ", "tap and hold ")
					.Replace("Hover over ", "Tap and hold ");

				newString = newString.Replace("click ", "tap ")
					.Replace("click.", "tap.")
					.Replace("clicks", "taps")
					.Replace("Click ", "Tap ")
					.Replace("clicked", "tapped")
					.Replace("clicking", "tapping");
			}

			return newString;
		   
        }
    }
}

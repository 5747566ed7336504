/*
 * Draws one checklist checkbox: both sprites come from the atlas by colour name plus a suffix,
 * e.g. Green gives GreenUnchecked and GreenChecked, and the toggle shows its checked state.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	public class CheckboxView : MonoBehaviour
	{
		public Image MainImage;
		public Image CheckImage;
		public Toggle Toggle;

		public SpriteAtlas Atlas;

		public void Configure(Checkbox cb)
		{
			this.MainImage.sprite = this.Atlas.GetSprite(cb.CheckboxColor + "Unchecked");
			this.CheckImage.sprite = this.Atlas.GetSprite(cb.CheckboxColor + "Checked");
			this.Toggle.isOn = cb.IsChecked;
		}
	}
}

using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Handelabra;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// Represents a drop zone for converting dice to heroic dice.
    /// </summary>
    public class HeroicDieConverter : DieTarget
	{
		/// <summary>
		/// Slots are filled in order from index 0, so the number of placed dice always picks the
		/// next free slot.
		/// </summary>
		public Image[] Slots;

		[NonSerialized]
		private ConvertDiceToHeroicDieActivation _activation;

		[NonSerialized]
		private Action<IEnumerable<Die>> _completionHandler;

		[NonSerialized]
		private List<GameDie> _placedDice = new List<GameDie>();

		// Use this for initialization
		void Start ()
		{
		 
		}
		
		// Update is called once per frame
		void Update ()
		{
		 
		}

		// Methods
		public void Configure(ConvertDiceToHeroicDieActivation activation, Action<IEnumerable<Die>> completionHandler)
        {
			_activation = activation;
			_completionHandler = completionHandler;
			// Clearing here drops dice left from an earlier activation, so slot indexing restarts
			// at Slots[0].
			_placedDice.Clear();

			// Show/hide slots based on activation number of dice required
			for (int i = 0; i < Slots.Length; i++)
			{
				// Only the first NumberOfDiceRequiredForConversion slots stay visible, which are
				// the slots placed dice fill.
				Slots[i].gameObject.SetActive(i < activation.NumberOfDiceRequiredForConversion);
			}
		}

		/// <summary>
		/// Returns to the unconfigured state, in which CanUseDie rejects every die.
		/// </summary>
		public void CancelActivation()
		{
			// Clear any payment in progress
			_activation = null;
			_completionHandler = null;
			_placedDice.Clear();
		}

		protected override bool CanUseDie(GameDie die)
		{
			bool canUse = false;

			if(_activation != null)
			{
				// A die is accepted only while an activation is configured and enabled, and only
				// if the activation accepts that die.
				canUse = _activation.IsEnabled && _activation.IsValidDieForConversion(die.Die);
            }

			return canUse;
		}

		protected override void OnDieDragStart(GameDie die, bool dieIsLocked)
		{
			base.OnDieDragStart(die, dieIsLocked);

			// Check if we had already placed this die, the player might be removing it
			if (!dieIsLocked && _placedDice.Contains(die))
			{
				// Remove from list
				_placedDice.Remove(die);

				// Move back down
				die.transform.DOScale(_originalDieScale, GameConstants.DieSnapDuration);
				EffectsHelper.PlayEffect("RemoveDie");

				// Resnap other placed dice
				int i = 0;
				// The remaining dice are re-packed into slots 0..n-1 in list order, so no gap is
				// left where the removed die sat.
				foreach (GameDie placedDie in _placedDice)
				{
					var slot = Slots[i];
					var snapPosition = placedDie
						.DiceBox
						.GetDieLocalPosition(slot.GetComponent<RectTransform>(), placedDie.DiceBox.PlacedDieY);

					placedDie.transform.DOLocalMove(snapPosition, GameConstants.DieSnapDuration);
					i++;
				}
			}
		}

		protected override void OnDieDragEnd(GameDie die, bool dieIsLocked)
		{
			base.OnDieDragEnd(die, dieIsLocked);

			// Check if we can use this die
			if (!dieIsLocked && die != null && die == _possibleDie)
			{
				// Add to list to confirm
				_placedDice.Add(die);
				EffectsHelper.PlayEffect("PlaceDie");

				// Move up
				die.transform.DOScale(PlacedDieScale, GameConstants.DieSnapDuration);
				// The newly added die takes the slot after those already filled. For example, the
				// third die goes to Slots[2].
				var slot = Slots[_placedDice.Count - 1];
				// The count check runs only when the snap tween completes, so the handler fires
				// after the last die lands. The handler receives a ToList copy, so clearing the
				// list afterwards does not empty it.
				var snapPosition = die
					.DiceBox
					.GetDieLocalPosition(slot.GetComponent<RectTransform>(), die.DiceBox.PlacedDieY);

				// Snap onto slot
				die.transform.DOLocalMove(snapPosition, GameConstants.DieSnapDuration).OnComplete(() =>
				{
					// Have we placed enough dice?
					if (_placedDice.Count == _activation.NumberOfDiceRequiredForConversion)
					{
						// Send dice for confirmation
						this._completionHandler(
							_placedDice.Select(d => d.Die)
								.ToList()
						);

						// Clear
						this._placedDice.Clear();
					}
				});
			}
		}
	}
}

/*
 * Shows one enlarged card inside CardParent and drives the controls around it. ShowCard builds a
 * view of the chosen face. It then sets up item and skill buttons for heroes, achievement badges
 * for encounters, the flip button for dungeon cards, and next/previous arrows from an optional
 * ordered list of context cards. RemoveCard tears all of this down, and ShowCard expects it to
 * have run first, because ShowCard replaces _fullCardView without destroying the old view.
 * FlipCard runs a two-half coroutine that swaps in a view of the other face, and ShowChecklist
 * places a checklist beside a card that is already shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	/// <summary>
	/// Full card panel.
	/// </summary>
	public class FullCardPanel : MonoBehaviour
	{
		public RectTransform CardParent;

		public Button ShowItemsButton;
		public TMPro.TextMeshProUGUI ShowItemsLabel;
		public Button ShowSkillsButton;
		public TMPro.TextMeshProUGUI ShowSkillsLabel;
		public Button FlipButton;
		public Button HelpButton;

		public UnityEvent ItemsButtonClicked;
		public UnityEvent SkillsButtonClicked;

		public Button NextButton;
		public Button PreviousButton;

		public GameObject DefeatEveryEncounterIndicator;
		public GameObject LearnEverySkillIndicator;

		public Image DefeatEveryEncounterImage;
		public Image LearnEverySkillImage;
		public TMPro.TextMeshProUGUI DefeatEveryEncounterLabel;
		public TMPro.TextMeshProUGUI LearnEverySkillLabel;

		public GameObject AchievementStatusPanel;
		public SpriteAtlas AchievementSpriteAtlas;

		public ChecklistView ChecklistViewPrefab;
		public float ChecklistHeroXOffset;
		public float ChecklistXOffset;

		/// <summary>
		/// The view on screen; as soon as a flip starts it points to the newly created face, not
		/// when the flip visibly finishes.
		/// </summary>
		private CardView _fullCardView;
		private bool _showingFront;
		private ChecklistView _checklistView;
		private Coroutine _flipCoroutine;
		/// <summary>
		/// The old face is kept through the first half of a flip, so RemoveCard can destroy it if
		/// the flip is stopped before the coroutine does.
		/// </summary>
		private CardView _flipOldCardView;

		/// <summary>
		/// Ordered cards that next/previous step through; null when the card was shown without
		/// context.
		/// </summary>
		private IEnumerable<CardController> _contextCards;

		// Properties

		public CardView FullCardView
		{
			get { return _fullCardView; }
		}

		// Methods

		private void OnDisable()
		{
			// Disabling the panel destroys the card, any running flip and the checklist, and hides
			// help, which only ShowChecklist turns back on.
			RemoveCard();
			HelpButton.gameObject.SetActive(false);
		}

		public void ShowCard(CardController card, bool showFront, IEnumerable<CardController> contextCards = null)
		{
			// Create the card view
			CardViewFactory.CardViewType type = showFront ? CardViewFactory.CardViewType.FullCardFront : CardViewFactory.CardViewType.FullCardBack;
			_fullCardView = CreateCardView(card, type);
			_showingFront = showFront;
			_contextCards = contextCards;

			// All four flags start false, so any card that is neither hero nor encounter hides
			// every extra; the two "Complete" flags only mean the badge is shown, not that it is
			// earned.
			bool showItemsButton = false;
			bool showSkillsButton = false;
			bool defeatEveryEncounterComplete = false;
			bool learnEverySkillComplete = false;

			if (card is HeroCardController)
			{
				HeroCardController hero = card as HeroCardController;

				// Items and skills buttons stay hidden once the game is over, even if the hero
				// holds some; labels pluralize, e.g. 3 items gives "3 Items".
				if (!hero.GameController.IsGameOver && hero.NumberOfItems > 0)
				{
					showItemsButton = true;
					ShowItemsLabel.text = hero.NumberOfItems == 1 ? "1 Item" : string.Format("{0} Items", hero.NumberOfItems);
				}

				int skills = hero.SkillLocation.NumberOfCards;
				if (!hero.GameController.IsGameOver && skills > 0)
				{
					showSkillsButton = true;
					ShowSkillsLabel.text = (skills == 1 ? "1 Skill" : string.Format("{0} Skills", skills));
				}
			} else if (card is EncounterCardController)
            {
				var encounter = card as EncounterCardController;

				defeatEveryEncounterComplete = true;
				// The key names this encounter set's achievement and doubles as the sprite name;
				// the label is picked by comparing it with the core-set key. Until earned the
				// suffixed sprite is used, e.g. "DefeatEveryCoreEncounter" becomes
				// "DefeatEveryCoreEncounter_Unearned".
				string key = ODDSocialHelper.GetEncounterDefeatedKey(encounter);

				DefeatEveryEncounterLabel.text = key == "DefeatEveryCoreEncounter" ? "Monster Hunter" : "Friend of the Forest";
				if (!ODDSocialHelper.HasEncounterBeenDefeated(encounter))
                {
					key += "_Unearned";
				}
				DefeatEveryEncounterImage.sprite = AchievementSpriteAtlas.GetSprite(key);

				// The second badge appears only for encounters that grant a skill, using the same
				// key and suffix scheme.
				if (encounter.HasSkillReward)
                {
					learnEverySkillComplete = true;
					key = ODDSocialHelper.GetSkillLearnedKey(encounter);

					LearnEverySkillLabel.text = key == "LearnEveryCoreSkill" ? "Librarian" : "Forest Scribe";
					if (!ODDSocialHelper.HasSkillBeenLearned(encounter))
					{
						key += "_Unearned";
					}
					LearnEverySkillImage.sprite = AchievementSpriteAtlas.GetSprite(key);
				}
			}

			ShowItemsButton.gameObject.SetActive(showItemsButton);
			ShowSkillsButton.gameObject.SetActive(showSkillsButton);
			DefeatEveryEncounterIndicator.SetActive(defeatEveryEncounterComplete);
			LearnEverySkillIndicator.SetActive(learnEverySkillComplete);
			// The status panel shows if either badge does.
			AchievementStatusPanel.SetActive(defeatEveryEncounterComplete || learnEverySkillComplete);

			// Only dungeon cards get a flip button here.
			FlipButton.gameObject.SetActive(card is DungeonCardController);
			HelpButton.gameObject.SetActive(false);

			// Runs last because it reads both _fullCardView and _contextCards set above.
			UpdateNextPrevious();
		}

		public void ShowChecklist(ChecklistController checklist)
		{
			// Requires ShowCard first, since it reads FullCardView.Card. Both offsets are added to
			// current positions, pushing checklist and card apart so they sit side by side.
			_checklistView = GameObject.Instantiate(ChecklistViewPrefab, CardParent);
			_checklistView.gameObject.SetActive(true);

			// Configure the checklist for the card it will be shown next to
			checklist.HeroIdentifier = FullCardView.Card.Identifier;
			_checklistView.Configure(checklist);

			_checklistView.GetComponent<RectTransform>().anchoredPosition += (Vector2.right * ChecklistXOffset);
			_fullCardView.GetComponent<RectTransform>().anchoredPosition += (Vector2.right * ChecklistHeroXOffset);

			HelpButton.gameObject.SetActive(true);
		}

		private void UpdateNextPrevious()
		{
			bool canGoNext = false;
			bool canGoPrevious = false;

			// Example: with three context cards and the shown card at index 0, next is on (0 < 2)
			// and previous off; at index 2, next is off.
			if (_contextCards != null && _contextCards.Contains(_fullCardView.Card))
			{
				int? next = _contextCards.IndexOf(_fullCardView.Card);
				canGoNext = next != null && next < _contextCards.Count() - 1;

				int? previous = _contextCards.IndexOf(_fullCardView.Card);
				canGoPrevious = previous != null && previous > 0;
			}

			NextButton.gameObject.SetActive(canGoNext);
			PreviousButton.gameObject.SetActive(canGoPrevious);
		}

		private CardView CreateCardView(CardController card, CardViewFactory.CardViewType type)
		{
			CardView cardView = CardViewFactory.CreateCardView(card, type, CardParent);

			return cardView;
		}

		public void RemoveCard()
		{
			// Stopping the flip first keeps the coroutine from touching views destroyed below;
			// re-enabling the button undoes the lock the coroutine sets.
			if (_flipCoroutine != null)
			{
				StopCoroutine(_flipCoroutine);
				_flipCoroutine = null;
			}

			if (_flipOldCardView != null)
			{
				// Detached before Destroy for the same reason given for the full card view below.
				_flipOldCardView.transform.SetParent(null);

				Destroy(_flipOldCardView.gameObject);
				_flipOldCardView = null;
			}

			FlipButton.interactable = true;

			if (_fullCardView != null)
			{
				// Remove cardview from parent so it doesn't block the raycast
				_fullCardView.transform.SetParent(null);

				Destroy(_fullCardView.gameObject);
				_fullCardView = null;
			}

			if (_checklistView != null)
			{
				_checklistView.transform.SetParent(null);

				Destroy(_checklistView.gameObject);
				_checklistView = null;
			}

			// Cleared here, which is why ShowAdjacentCard copies the list before calling
			// RemoveCard.
			_contextCards = null;
		}

		public void ShowHeroItems()
		{
			if (ItemsButtonClicked != null)
			{
				ItemsButtonClicked.Invoke();
			}
		}

		public void ShowHeroSkills()
		{
			if (SkillsButtonClicked != null)
			{
				SkillsButtonClicked.Invoke();
			}
		}

		public void FlipCard()
		{
			// Does nothing with no card shown; the coroutine makes the button non-interactable, so
			// the button cannot start a second flip while one runs.
			if (_fullCardView != null)
			{
				_flipCoroutine = StartCoroutine(AnimateFlipCard());
			}
		}

		private IEnumerator AnimateFlipCard()
		{
			FlipButton.interactable = false;

			float totalDuration = GameConstants.CardFlipDuration;
			float halfDuration = totalDuration / 2;
			float dimmerValue = 0.5f;
			float inScaleFactor = 0.9f;

			// The opposite face is built up front, and _fullCardView and _showingFront are swapped
			// at once, so RemoveCard or ShowAdjacentCard during the animation act on the new face.
			CardViewFactory.CardViewType type = _showingFront ? CardViewFactory.CardViewType.FullCardBack : CardViewFactory.CardViewType.FullCardFront;
			CardView oldCardView = _fullCardView;
			_flipOldCardView = oldCardView;
			CardView newCardView = CreateCardView(_fullCardView.Card, type);
			_fullCardView = newCardView;
			_showingFront = !_showingFront;

			// First half: both views turn -90° on Y and shrink to 0.9, and the old one dims to
			// half alpha. The new view starts hidden at 180° and pre-dimmed, so after its own -90°
			// turn it sits edge-on at 90° when revealed.
			newCardView.gameObject.SetActive(false);

			var newCardStartingRotation = new Vector3(0, 180, 0);
			var switchingRotation = new Vector3(0, -90, 0);
			var scale = 1f;
			newCardView.transform.rotation = Quaternion.Euler(newCardStartingRotation);
			newCardView.DimmerImage.color = new Color(0, 0, 0, dimmerValue);

			var inEase = Ease.InSine;
			oldCardView.transform.DOBlendableRotateBy(switchingRotation, halfDuration).SetEase(inEase);
			oldCardView.transform.DOScale(scale * inScaleFactor, halfDuration).SetEase(inEase);

			newCardView.transform.DOBlendableRotateBy(switchingRotation, halfDuration).SetEase(inEase);
			newCardView.transform.DOScale(inScaleFactor, halfDuration).SetEase(inEase);

			oldCardView.DimmerImage.DOFade(dimmerValue, halfDuration).SetEase(inEase);

			yield return new WaitForSeconds(halfDuration);
			// At the midpoint both views are edge-on, so the visibility swap is not seen; the old
			// view is destroyed and its field cleared so RemoveCard won't destroy it again.
			newCardView.gameObject.SetActive(true);
			oldCardView.gameObject.SetActive(false);
			Destroy(oldCardView.gameObject);
			_flipOldCardView = null;

			var outEase = Ease.InSine;
			var finalScale = 1f;
			// Second half: the new view rotates back to zero, undims and returns to full scale.
			newCardView.transform.DORotate(Vector3.zero, halfDuration).SetEase(outEase);
			newCardView.DimmerImage.DOFade(0f, halfDuration).SetEase(outEase);
			newCardView.transform.DOScale(finalScale, halfDuration).SetEase(outEase);

			yield return new WaitForSeconds(halfDuration);

			FlipButton.interactable = true;
			_flipCoroutine = null;
		}

		public void ShowHelp()
		{
			MenuController.PresentModalViewController("Help", null, "general", "progression");
		}

		public void NextCard()
		{
			ShowAdjacentCard(1);
		}

		public void PreviousCard()
		{
			ShowAdjacentCard(-1);
		}

		private void ShowAdjacentCard(int offset)
		{
			// UpdateNextPrevious shows each arrow only when that neighbor exists, so index.Value
			// stays in range when called from the buttons. Example: at index 1 of 3, NextCard
			// shows element 2.
			int? index = (_contextCards.IndexOf(_fullCardView.Card) + offset);

			CardController newCard = _contextCards.ElementAt(index.Value);
			// The list is copied before RemoveCard clears _contextCards; the new card keeps the
			// current face.
			IEnumerable<CardController> contextCards = _contextCards;

			RemoveCard();

			ShowCard(newCard, _showingFront, contextCards);
		}
	}
}

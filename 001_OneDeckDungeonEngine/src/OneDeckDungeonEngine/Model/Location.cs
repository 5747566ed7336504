/*
 * Holds the dice and cards in one game zone, plus poison and potion token counts. Adding a die or
 * card also sets that item's location back to this zone, and removing one clears it, so both sides
 * stay in step. Cards are kept in list order, with index 0 as the bottom and the last entry as the
 * top. A slot-based location keeps a fixed-length list in which null entries mark empty slots.
 * Adding fills a null slot and removing sets the slot back to null. The zone's owner is an untyped
 * object, and the Owner properties recover it by checking its runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[Serializable]
	public class Location : BaseModel
	{
		public LocationType LocationType { get; private set; }
		public IEnumerable<Die> Dice => _dice;
		public IEnumerable<Card> Cards => _cards;
		List<Die> _dice;
		protected List<Card> _cards;
		public int ShuffleCount { get; private set; }
		protected object Owner { get; set; }

		/// <summary>
		/// A hero card owner is returned directly, a heroic feat owner yields the feat's hero card,
		/// and any other owner gives null.
		/// </summary>
		public HeroCard OwnerHeroCard
		{
			get
			{
				if (Owner != null)
				{
					if (Owner is HeroCard)
					{
						return (HeroCard)Owner;
					}
					else if (Owner is HeroicFeat)
					{
						return (Owner as HeroicFeat).HeroCard;
					}
				}
				return null;
			}
		}

		public Model.Level OwnerLevel
		{
			get
			{
				if (Owner != null && Owner is Level)
				{
					return (Level)Owner;
				}
				return null;
			}
		}

		public Model.Skill OwnerSkill
		{
			get
			{
				if (Owner != null && Owner is Skill)
				{
					return (Skill)Owner;
				}
				return null;
			}
		}
		public int PoisonTokens { get; private set; }
		public int PotionTokens { get; private set; }

		public bool IsGeneralSupply => LocationType == LocationType.GeneralSupply;
		public bool IsDicePool => LocationType == LocationType.DicePool;
		public bool IsDeck => LocationType == LocationType.Deck;
		public bool IsDiscard => LocationType == LocationType.Discard;
		public bool IsOutOfGame => LocationType == LocationType.OutOfGame;
		public bool IsExperiencePoints => LocationType == LocationType.ExperiencePoints;
		public bool IsIdentifiedPotions => LocationType == LocationType.IdentifiedPotions;
		public bool IsDoorArea => LocationType == LocationType.DoorArea;
		public bool IsHeroicFeatStorage => LocationType == LocationType.Storage;
		public bool IsItemLocation => LocationType == LocationType.Items;
		public bool IsSkillLocation => LocationType == LocationType.Skills;
		public bool IsChallengeBox => LocationType == LocationType.ChallengeBox;
		public bool IsSkillPaymentLocation => LocationType == LocationType.Payment;


		public int NumberOfDice => Dice.Count();
		/// <summary>
		/// In a slot-based location the last or first entry may be an empty slot, so these can
		/// return null even when cards are present.
		/// </summary>
		public Card TopCard => Cards.LastOrDefault();
		public Card BottomCard => Cards.FirstOrDefault();
		/// <summary>
		/// Null entries are empty slots, so they are not counted as cards.
		/// </summary>
		public int NumberOfCards => Cards.Where(c => c != null).Count();

		public string Title
		{
			get
			{
				string titleToReturn = "";
				// The checks run in order and a later match replaces an earlier title. For a hero
				// card titled X, the skills location becomes "X's skills". Any other location type
				// under a hero owner becomes "X's " with nothing after it.
				if (OwnerHeroCard != null)
				{
					if (IsDicePool)
					{
						titleToReturn = "dice pool";
					}
					else if (IsItemLocation)
					{
						titleToReturn = "items";
					}
					else if (IsSkillLocation)
					{
						titleToReturn = "skills";
					}
					else if (IsHeroicFeatStorage)
					{
						titleToReturn = "heroic feat storage";
					}
					titleToReturn = OwnerHeroCard.Title + "'s " + titleToReturn;
				}
				if (OwnerSkill != null)
				{
					titleToReturn = OwnerSkill.Effect.Title + "'s payment";
				}
				if (OwnerLevel != null)
				{
					if (IsExperiencePoints)
					{
						titleToReturn = "experience points";
					}
					titleToReturn = OwnerLevel.Title + "'s " + titleToReturn;
				}
				// A challenge box returns its friendly string at once, so the General Supply and
				// fallback steps below never apply to it.
				if(this is ChallengeBox)
                {
					return ToFriendlyString();
                }
				if (LocationType == LocationType.GeneralSupply)
				{
					titleToReturn = "the General Supply";
				}
				// The fallback is the enum name, used when no owner or type rule set a title.
				if (titleToReturn == "")
				{
					titleToReturn = LocationType.ToString();
				}
				return titleToReturn;
			}
		}

		public bool IsCardSlotBased => TotalNumberOfCardSlots.HasValue;
		public int? TotalNumberOfCardSlots { get; private set; }
		public int? NumberOfFilledCardSlots
		{
			get
			{
				if (IsCardSlotBased)
				{
					return Cards.Where(cc => cc != null).Count();
				}
				return null;
			}
		}
		public int? NumberOfEmptyCardSlots
		{
			get
			{
				if (IsCardSlotBased)
				{
					// For example, 3 slots with one card gives 3 - 1 = 2 empty slots.
					return TotalNumberOfCardSlots - NumberOfFilledCardSlots;
				}
				return null;
			}
		}

		/// <summary>
		/// Skips empty slots and non-encounter cards before converting each remaining card.
		/// </summary>
		public IEnumerable<EncounterCard> EncounterCards => Cards.Where(c => c != null && c.IsEncounter).Select(c => c.ToEncounter());

		public Location(LocationType locationType, object owner, int? numberOfCardSlots = null)
		{
			LocationType = locationType;
			Owner = owner;
			_dice = new List<Die>();
			_cards = new List<Card>();
			ShuffleCount = 0;
			PoisonTokens = 0;
			// The list is filled with one null per slot, so its length always equals the slot
			// count. For example, 3 slots gives [null, null, null].
			if (numberOfCardSlots != null)
			{
				TotalNumberOfCardSlots = numberOfCardSlots;
				for (int i = 0; i < numberOfCardSlots; i++)
				{
					_cards.Add(null);
				}
			}
		}

		public void AddDie(Die die)
		{
			// The containment check makes adding an existing die a no-op, so a die is never listed
			// twice.
			if (!_dice.Contains(die))
			{
				_dice.Add(die);
				die.SetLocation(this);
			}
		}

		public void RemoveDie(Die die)
		{
			if (_dice.Contains(die))
			{
				_dice.Remove(die);
				die.SetLocation(null);
			}
		}

		public IEnumerable<Die> FindDice(Func<Die, bool> dieCriteria)
		{
			return _dice.Where(dieCriteria);
		}

		public virtual void AddCard(Card card, bool toBottom = false, int? toIndex = null)
		{
			if (!IsCardSlotBased)
			{
				if (toBottom == true && toIndex != null)
				{
					Log.Warning("Location.AddCard() called with both \"toBottom\" set to true, and a \"toIndex\" value provided. \"toIndex\" takes priority.");
				}
				// A card already here is ignored, so it is neither moved nor duplicated.
				if (!_cards.Contains(card))
				{
					if (toIndex != null)
					{
						_cards.Insert((int)toIndex, card);
					}
					else if (toBottom)
					{
						_cards.Insert(0, card);
					}
					else
					{
						_cards.Add(card);
					}
					card.SetLocation(this);
				}
			}
			else
			{
				if (NumberOfEmptyCardSlots > 0)
				{
					if (toIndex != null)
					{
						if (toIndex < TotalNumberOfCardSlots)
						{
							if (Cards.ElementAt((int)toIndex) == null)
							{
								_cards[(int)toIndex] = card;
								card.SetLocation(this);
							}
							else
							{
								Log.Warning("Location.AddCard() was called with toIndex set to " + toIndex + ", but that slot was already taken.");
							}
						}
						else
						{
							Log.Warning("Location.AddCard() was called with toIndex set to " + toIndex + ", but that index is higher than the amount of slots available.");
						}
					}
					else
					{
						// The first null slot in index order is filled. For example, [A, null,
						// null] puts the card at index 1.
						bool foundSlot = false;
						for (int i = 0; i < TotalNumberOfCardSlots; i++)
						{
							if (_cards.ElementAt(i) == null)
							{
								_cards[i] = card;
								card.SetLocation(this);
								foundSlot = true;
								break;
							}
						}
						if (!foundSlot)
						{
							Log.Warning("Location.AddCard() was called but there were no empty slots to add the card: " + card);
						}
					}
				}
				else
				{
					Log.Warning("Location.AddCard() was called but there were no empty slots to put the card in: " + card);
				}
			}

		}

		public virtual void RemoveCard(Card card)
		{
			if (_cards.Contains(card))
			{
				if (!IsCardSlotBased)
				{
					_cards.Remove(card);
				}
				else
				{
					// The slot is set to null rather than removed, so the list keeps its fixed
					// length and other cards keep their slot indices.
					int index = _cards.IndexOf(card);
					_cards[index] = null;
				}
				card.SetLocation(null);
			}
		}

		public void ShuffleCards(Random randomizer)
		{
			// The count goes up on every call, even when the list is empty.
			ShuffleCount = ShuffleCount + 1;
			_cards.Shuffle(randomizer);
		}

		public IEnumerable<Card> FindCards(Func<Card, bool> cardCriteria)
		{
			return Cards.Where(cardCriteria);
		}

		public void SetTopCard(Card card)
		{
			if (_cards.Contains(card))
			{
				_cards.Remove(card);
				// Inserting at Count appends, which makes the card the top card.
				_cards.Insert(_cards.Count(), card);
			}
			else
			{
				Log.Warning("SetTopCard() called for Location " + ToFriendlyString() + ", but Card was not found at location: " + card.Title);
			}
		}

		public void SetBottomCard(Card card)
		{
			if (_cards.Contains(card))
			{
				_cards.Remove(card);
				_cards.Insert(0, card);
			}
			else
			{
				Log.Warning("SetBottomCard() called for Location " + ToFriendlyString() + ", but Card was not found at location: " + card.Title);
			}
		}

		public virtual string ToFriendlyString()
		{
			return LocationType + ": " + NumberOfCards + " cards, " + NumberOfDice + " dice: " + Dice.ToCommaList(false, false, null, d => d.ToFriendlyString());
		}

		public void SetPoisonTokenCount(int poisonTokens)
		{
			PoisonTokens = poisonTokens;
			KeepPoisonTokensWithinRange();
		}
		public void AdjustPoisonTokens(int adjustment)
		{
			PoisonTokens = PoisonTokens + adjustment;
			KeepPoisonTokensWithinRange();
		}

		private void KeepPoisonTokensWithinRange()
		{
			// Poison is clamped to the range 0 to 8. For example, 6 adjusted by +5 gives 11, which
			// is stored as 8, and 1 adjusted by -3 gives 0.
			PoisonTokens = Math.Max(0, PoisonTokens);
			PoisonTokens = Math.Min(8, PoisonTokens);
		}

		public void SetPotionTokenCount(int potionTokens)
		{
			PotionTokens = potionTokens;
			KeepPotionTokensWithinRange();
		}
		public void AdjustPotionTokens(int adjustment)
		{
			PotionTokens = PotionTokens + adjustment;
			KeepPotionTokensWithinRange();
		}

		private void KeepPotionTokensWithinRange()
		{
			// Potion tokens are clamped to the range 0 to 6. For example, 4 adjusted by +4 is
			// stored as 6.
			PotionTokens = Math.Max(0, PotionTokens);
			PotionTokens = Math.Min(6, PotionTokens);
		}
	}
}

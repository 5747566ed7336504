/*
 * Starts game steps for the dungeon, cards, loot, tokens, challenge boxes and the end of the game.
 * Most methods build the matching GameAction, run it through DoAction and return it. A few chain
 * several steps: TryToGainLoot and ConvertItemToExperiencePoints wait for a hero's card selection
 * and do the next step in its callback. PlaceStairsTokens turns each full set of stairs tokens
 * into a wound. Descend sets the next state unless one is already set, and GameOver withdraws
 * every activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public partial class GameController
    {
        #region Dungeon

        public ExploreAction Explore(BaseController source)
        {
            return DoAction(new ExploreAction(this, Game, source));
        }

        /// <summary>
        /// Moves the top card of the deck into the door area as a closed door; null when the stairs card is showing.
        /// </summary>
        public EncounterCardController AddDoorToDoorArea(BaseController source)
        {
            // The top card can be missing (empty deck) or not an encounter; either way nothing
            // moves and null is returned.
            CardController top = Deck.TopCard;
            if (top == null || !top.IsEncounter)
            {
                return null;
            }

            // The card is moved first; the encounter controller is returned only after it is in
            // the door area.
            MoveCard(source, top, DoorArea);
            return top.ToEncounter();
        }

        public OpenDoorAction OpenDoor(BaseController source, EncounterCardController encounterCard)
        {
            return DoAction(new OpenDoorAction(this, Game, source, encounterCard));
        }

        public EnterRoomAction EnterRoom(BaseController source, EncounterCardController encounterCard)
        {
            return DoAction(new EnterRoomAction(this, Game, source, encounterCard));
        }

        public FleeAction Flee(BaseController source, EncounterCardController encounterCard)
        {
            return DoAction(new FleeAction(this, Game, source, encounterCard));
        }

        public LeaveRoomAction LeaveRoom(BaseController source)
        {
            return DoAction(new LeaveRoomAction(this, Game, source, CurrentEncounterCardController));
        }

        /// <summary>
        /// Descends; unless the boss comes next, the Descend state follows so that the new floor starts with StartOfFloor.
        /// </summary>
        public DescendAction Descend(BaseController source)
        {
            DescendAction action = DoAction(new DescendAction(this, Game, source));
            // Descend is queued only when nothing else has claimed the next state, so an override
            // already set is left alone.
            if (Game.OverrideNextState == null)
            {
                SetNextState(StateType.Descend);
            }
            return action;
        }

        public IncreaseDungeonFloorAction IncreaseDungeonFloor(BaseController source)
        {
            return DoAction(new IncreaseDungeonFloorAction(this, Game, source));
        }

        public RevealDungeonBossAction RevealDungeonBoss(BaseController source)
        {
            return DoAction(new RevealDungeonBossAction(this, Game, source));
        }

        #endregion

        #region Cards

        public MoveCardAction MoveCard(BaseController source, CardController card, LocationController destination, int? index = null)
        {
            return DoAction(new MoveCardAction(this, Game, source, card, destination, index));
        }

        /// <summary>
        /// Skips the empty slots a slot-based location (the door area) lists as null.
        /// </summary>
        public void MoveCards(BaseController source, IEnumerable<CardController> cards, LocationController destination)
        {
            // The sequence is copied with ToList before moving. A sequence read from a location's
            // cards then doesn't change under the loop as the cards leave it.
            foreach (CardController card in cards.Where(c => c != null).ToList())
            {
                MoveCard(source, card, destination);
            }
        }

        public ShuffleCardsAction ShuffleCards(BaseController source, LocationController locationToShuffle)
        {
            return DoAction(new ShuffleCardsAction(this, Game, source, locationToShuffle));
        }

        #endregion

        #region Loot and experience

        public GainItemAction GainItem(BaseController source, HeroCardController hero, EncounterCardController cardWithItem)
        {
            return DoAction(new GainItemAction(this, Game, source, hero, cardWithItem));
        }

        public GainSkillAction GainSkill(BaseController source, HeroCardController hero, EncounterCardController cardWithSkill)
        {
            return DoAction(new GainSkillAction(this, Game, source, hero, cardWithSkill));
        }

        /// <summary>
        /// With two heroes and no hero given, they first choose who takes the item.
        /// </summary>
        public void TryToGainItem(BaseController source, EncounterCardController cardWithItem, HeroCardController hero = null)
        {
            TryToGainLoot(source, cardWithItem, hero, LootType.Item);
        }

        public void TryToGainSkill(BaseController source, EncounterCardController cardWithSkill, HeroCardController hero = null)
        {
            TryToGainLoot(source, cardWithSkill, hero, LootType.SkillOrPotion);
        }

        /// <summary>
        /// A hero below the limit gains the loot. At the limit the hero converts one held card of that kind to experience
        /// to make room, or, if an effect lets the hero break the limit, may take the loot anyway (TakeNewLootActivation).
        /// </summary>
        private void TryToGainLoot(BaseController source, EncounterCardController card, HeroCardController hero, LootType lootType)
        {
            bool isItem = lootType == LootType.Item;
            // With more than one hero and none named, the heroes pick the recipient first. The
            // method then runs again with that hero, so the limit checks below apply to the chosen
            // hero.
            if (hero == null && NumberOfHeroes > 1)
            {
                ActivateSelectCard(source, HeroCardControllers, isItem ? SelectCardsReason.HeroToGainItem : SelectCardsReason.HeroToGainSkill,
                    a => TryToGainLoot(source, card, a.SelectedCard.ToHero(), lootType), null, null, true);
                return;
            }

            // Here there is either a named hero or a single hero, so OnePlayerHero fills in the
            // missing one.
            hero = hero ?? OnePlayerHero;
            Action gain = () =>
            {
                if (isItem)
                {
                    GainItem(source, hero, card);
                }
                else
                {
                    GainSkill(source, hero, card);
                }
            };

            // A hero below the limit for this kind of card gains it at once, with no choice
            // offered.
            if (!(isItem ? HasMaximumNumberOfItems(hero) : HasMaximumNumberOfSkills(hero)))
            {
                gain();
                return;
            }

            // AskAll gives a nullable answer; only an explicit true adds the take-anyway option.
            // Null and false both mean the limit holds.
            if (AskAll(AskType.HeroMayBreakItemOrSkillLimit, e => e.AskIfHeroMayBreakItemOrSkillLimit(hero)) == true)
            {
                // Added alongside the conversion selection below, not instead of it, so the hero
                // may either break the limit or make room.
                AddActivation(new TakeNewLootActivation(this, source, hero, card, lootType));
            }

            // Only the hero's own cards of the matching kind can be converted, and only that hero
            // decides.
            ActivateSelectCard(source, (isItem ? hero.ItemLocation : hero.SkillLocation).CardControllers,
                isItem ? SelectCardsReason.ConvertingItemToExperience : SelectCardsReason.ConvertingSkillToExperience,
                a =>
                {
                    // Once a card is chosen for conversion, the take-anyway option is withdrawn so
                    // the loot can't be taken twice.
                    Deactivate(t => t is TakeNewLootActivation);
                    // The held card becomes experience before gain runs, so the slot is free when
                    // the new card arrives.
                    GainExperiencePoints(source, a.SelectedCard.ToEncounter(),
                        isItem ? GainExperiencePointsReason.ConvertingItemToExperience : GainExperiencePointsReason.ConvertingSkillToExperience, true);
                    gain();
                }, hero.ToEnumerable(), null, true);
        }

        public GainExperiencePointsAction GainExperiencePoints(BaseController source, EncounterCardController cardWithExperience, GainExperiencePointsReason reason, bool isReplacement, Action<GameAction> response = null)
        {
            return DoAction(new GainExperiencePointsAction(this, Game, source, cardWithExperience, reason, isReplacement, response));
        }

        /// <summary>
        /// The heroes choose one of the items to turn into experience.
        /// </summary>
        public void ConvertItemToExperiencePoints(BaseController source, IEnumerable<EncounterCardController> items, bool isReplacement)
        {
            // No decision makers are given. The converted card is the one selected, not
            // necessarily the first in the list.
            ActivateSelectCard(source, items, SelectCardsReason.ConvertingItemToExperience,
                a => GainExperiencePoints(source, a.SelectedCard.ToEncounter(), GainExperiencePointsReason.ConvertingItemToExperience, isReplacement), null, null, true);
        }

        public IdentifyPotionAction IdentifyPotion(BaseController source, EncounterCardController cardWithPotion)
        {
            return DoAction(new IdentifyPotionAction(this, Game, source, cardWithPotion));
        }

        public LevelUpAction LevelUp(BaseController source)
        {
            return DoAction(new LevelUpAction(this, Game, source));
        }

        public ConvertExperienceToPotionAction ConvertExperienceToPotion(BaseController source, int amountOfExperience, int numberOfPotions)
        {
            return DoAction(new ConvertExperienceToPotionAction(this, Game, source, amountOfExperience, numberOfPotions));
        }

        #endregion

        #region Skills, potions and heroic feats

        public UsePotionAction UsePotion(BaseController source, PotionController potion, bool isAutomatic)
        {
            return DoAction(new UsePotionAction(this, Game, source, potion, isAutomatic));
        }

        public UseSkillAction UseSkill(BaseController source, SkillController skill, IEnumerable<DieCombo> paymentDice, Action<GameAction> response = null)
        {
            return DoAction(new UseSkillAction(this, Game, source, skill, paymentDice, response));
        }

        public ReplaceSkillAction ReplaceSkill(BaseController source, SkillController skillController, Skill newSkill)
        {
            return DoAction(new ReplaceSkillAction(this, Game, source, skillController, newSkill));
        }

        public UseHeroicFeatAction UseHeroicFeat(BaseController source, HeroicFeatController feat)
        {
            return DoAction(new UseHeroicFeatAction(this, Game, source, feat));
        }

        #endregion

        #region Tokens

        public AdjustPotionTokensAction AdjustPotionTokens(BaseController source, int adjustment, HeroicFeatController storeOnHeroicFeat = null)
        {
            return DoAction(new AdjustPotionTokensAction(this, Game, source, adjustment, storeOnHeroicFeat));
        }

        public AdjustStairsTokensAction AdjustStairsTokens(BaseController source, int adjustment)
        {
            return DoAction(new AdjustStairsTokensAction(this, Game, source, adjustment));
        }

        /// <summary>
        /// Places tokens on the stairs one at a time; each time three are there, they are removed and the heroes take a wound.
        /// </summary>
        public void PlaceStairsTokens(BaseController source, int numberOfTokens)
        {
            // Tokens go on one at a time so that every full set causes its own wound. For example,
            // with the constant at three and two tokens already there, placing two gives three,
            // which are removed for one wound, and then one token remains.
            for (int i = 0; i < numberOfTokens; ++i)
            {
                AdjustStairsTokens(source, 1);
                // The check uses >= rather than == so that a count already above the threshold is
                // also cleared.
                if (NumberOfStairsTokens >= Constants.NumberOfStairsTokensToCauseOneWound)
                {
                    AdjustStairsTokens(source, -Constants.NumberOfStairsTokensToCauseOneWound);
                    TakeDamage(source, 1, TakeDamageReason.StairsTokens);
                }
            }
        }

        public void AllowPartyToDescendIfStairsCardVisible(BaseController source, Action<Activation> response = null)
        {
            // Offered only when the stairs card shows and no Descend is pending. The paired
            // Continue lets the heroes skip descending.
            if (IsStairsCardVisible && !IsActivated<DescendActivation>())
            {
                AddActivation(new DescendActivation(this, source, null, response, true));
                ActivateContinue(source, false, ContinueReason.SkipDescend);
            }
        }

        #endregion

        #region Challenges

        public SetPerilOptionAction SetPerilOption(BaseController source, PerilController peril, int index)
        {
            return DoAction(new SetPerilOptionAction(this, Game, source, peril, index));
        }

        public AdjustChallengeBoxValueAction AdjustChallengeBoxValue(BaseController source, ChallengeBoxController box, int? valueBeforeAdjustment, int adjustment)
        {
            return DoAction(new AdjustChallengeBoxValueAction(this, Game, source, box, valueBeforeAdjustment, adjustment));
        }

        public SetChallengeBoxValueAction SetChallengeBoxValue(BaseController source, ChallengeBoxController box, int? boxValue)
        {
            return DoAction(new SetChallengeBoxValueAction(this, Game, source, box, boxValue));
        }

        public SetChallengeBoxArmorAction SetChallengeBoxArmor(BaseController source, ChallengeBoxController box, bool isArmor)
        {
            return DoAction(new SetChallengeBoxArmorAction(this, Game, source, box, isArmor));
        }

        public SetChallengeBoxDiceCapacityAction SetChallengeBoxDiceCapacity(BaseController source, ChallengeBoxController box)
        {
            return DoAction(new SetChallengeBoxDiceCapacityAction(this, Game, source, box));
        }

        public SetChallengeBoxDieTypeAction SetChallengeBoxDieType(BaseController source, ChallengeBoxController box, DieType? dieType)
        {
            return DoAction(new SetChallengeBoxDieTypeAction(this, Game, source, box, dieType));
        }

        #endregion

        #region Game over and effects

        /// <summary>
        /// Records the ending in the model and ends play: every activation is withdrawn. A game already over stays as it ended.
        /// </summary>
        public void GameOver(BaseController source, EndingResult endingResult)
        {
            // The check keeps the ending first recorded, so a later loss or win can't overwrite
            // it.
            if (!IsGameOver)
            {
                DoAction(new GameOverAction(this, Game, source, endingResult));
                // Runs after the GameOverAction, so every activation is withdrawn once the ending
                // is recorded, including any that action added.
                DeactivateAll(a => true);
            }
        }

        /// <summary>
        /// Runs the effect and then, as its child policy says, its child; with a FlowInfo, continues it from a saved game instead.
        /// </summary>
        public void DoEffect(EffectController effect, FlowInfo flowInfo = null)
        {
            // A null effect is logged as a warning rather than thrown, so play goes on.
            if (effect == null)
            {
                Log.Warning("DoEffect() was called with a null EffectController.");
            }
            else if (flowInfo == null)
            {
                effect.BaseDoEffect();
            }
            else
            {
                effect.BaseDoEffect(flowInfo);
            }
        }

        /// <summary>
        /// Unlike the overload above, this one doesn't check for null; the choice index is handed
        /// to the effect.
        /// </summary>
        public void DoEffect(EffectController effect, int choiceIndex)
        {
            effect.BaseDoEffect(choiceIndex);
        }

        #endregion
    }
}

/*
 * Animates a card moving between locations. When the card goes to experience points from a hero's
 * skills or items, its view is removed or refreshed, and one XP icon per experience point flies
 * from where the card sat to the level panel's unearned indicators. Moves that touch the deck or
 * discard update the hourglass unless the move spends time. A door card sent to the discard
 * shrinks into the hourglass, and only that part is waited on; the XP icons finish on their own
 * tweens.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class MoveCardActionView : GameActionView
    {
        public HeroesPanel HeroesPanel;

        public HourglassView HourglassView;

        public LevelPanel LevelPanel;

        public Image XPIconPrefab;

        public ExplorationPanel ExplorationPanel;

        public override void DidPerformAction(GameAction action)
        {
            var move = action as MoveCardAction;
            StartCoroutine(AnimateThenFinishProcessing(AnimateAction(move), move));
        }

        IEnumerator AnimateAction(MoveCardAction move)
        {
            if (move.ToLocationController.IsExperiencePoints)
            {
                // Vector3.zero marks that no start position was found; XP icons are spawned only
                // when it has been replaced.
                var position = Vector3.zero;

                // move the experience points to the xp bar
                if (move.FromLocationController.LocationType == LocationType.Skills)
                {
                    var hero = move.FromLocationController.OwnerHeroCardController;
                    var skillController = move.CardBeingMoved.ToEncounter().SkillController;

                    var skillView = HeroesPanel.FindSkillView(skillController);
                    // The skill view may be missing; the skill is still removed from the hero
                    // panel, but no icons fly.
                    if (skillView != null)
                    {
                        position = skillView.transform.position;
                    }

                    var heroPanel = HeroesPanel.FindHeroPanel(hero);
                    heroPanel.RemoveSkillView(skillController);
                }
                else if (move.FromLocationController.LocationType == LocationType.Items)
                {
                    var hero = move.FromLocationController.OwnerHeroCardController;
                    
                    var heroPanel = HeroesPanel.FindHeroPanel(hero);
                    heroPanel.ShowTotalStatValues();

                    var item = move.CardBeingMoved.ToEncounter().Items.First();
                    position = heroPanel.GetItemView(item).transform.position;

                    if (hero.NumberOfItems == 0)
                    {
                        heroPanel.HideItemPopouts();
                    }

                }

                // spawn an XP icon
                if (position != Vector3.zero)
                {
                    var amount = move.CardBeingMoved.ToEncounter().ExperiencePoints;
                    
                    var delay = 0f;

                    // This is a deferred query that runs again at each ElementAtOrDefault call.
                    // The completion callbacks that update indicators run only after this loop, so
                    // every icon here sees the same set of unearned indicators.
                    var res = LevelPanel.ExperienceIndicators.Where(e => e.color == LevelPanel.UnearnedXPColor);

                    for (var i = 0; i < amount; i++)
                    {
                        var icon = Instantiate<Image>(XPIconPrefab, LevelPanel.transform);
                        icon.transform.position = position;

                        // With 2 unearned indicators and 3 points, the icons go to the first and
                        // second unearned ones, and the third falls back to the panel's first
                        // indicator.
                        var targetIndicator = res.ElementAtOrDefault(i);
                        if (targetIndicator == null)
                        {
                            targetIndicator = LevelPanel.ExperienceIndicators.First();
                        }

                        icon.transform.DOMove(targetIndicator.transform.position, GameConstants.XPIconMoveDuration).SetDelay(delay).OnComplete(() =>
                        {
                            LevelPanel.UpdateXPIndicator(targetIndicator, true);
                            Destroy(icon.gameObject);
                        });

                        // Each icon starts one XPIconMoveInterval after the previous one, so three
                        // points start at 0, 1 and 2 intervals. The coroutine does not wait for
                        // these tweens.
                        delay += GameConstants.XPIconMoveInterval;
                    }
                }
            }

            if (!move.IsSpendingTime)
            {
                // move hourglass masks
                if (move.FromLocationController.IsDeck || move.FromLocationController.IsDiscard
                    || move.ToLocationController.IsDeck || move.ToLocationController.IsDiscard)
                {
                    // The masks are redrawn whenever the deck or discard is an end of the move,
                    // but the icons change only for non-exploring moves out of the deck or the
                    // door area.
                    HourglassView.UpdateMasks(move.GameController);

                    // move hourglass icons
                    if (!move.IsExploring)
                    {
                        if (move.FromLocationController.IsDeck)
                        {
                            // The flag tells the hourglass whether the card went to the discard.
                            HourglassView.DecrementDeck(move.ToLocationController.IsDiscard);
                        }
                        else if (move.FromLocationController.IsDoorArea)
                        {
                            HourglassView.IncrementDiscard();
                        }
                    }
                }

            }

            // Only an encounter card going from the door area to the discard gets the shrink
            // animation, and a missing door view skips it.
            if (move.FromLocationController.IsDoorArea && move.ToLocationController.IsDiscard && move.CardBeingMoved is EncounterCardController)
            {
                var doorView = ExplorationPanel.FindDoorView(move.CardBeingMoved as EncounterCardController);
                if (doorView != null)
                {
                    // Sorting is overridden during the flight and restored after the wait.
                    doorView.Canvas.overrideSorting = true;

                    doorView.transform.DOScale(0.001f, GameConstants.PanelSizeChangeDuration);
                    doorView.transform.DOMove(HourglassView.transform.position, GameConstants.PanelSizeChangeDuration);

                    yield return new WaitForSeconds(GameConstants.PanelSizeChangeDuration);

                    EffectsHelper.PlayEffect("DoorAdded");

                    doorView.Canvas.overrideSorting = false;
                }
            }
        }
    }
}

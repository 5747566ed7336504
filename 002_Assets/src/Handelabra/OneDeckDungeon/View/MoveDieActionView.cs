/*
 * Animates a die moving between game locations whenever a MoveDieAction is performed.
 * DidPerformAction hands the action to a coroutine that first waits until any earlier animation of
 * the same die has ended, then finds the die's view in its dice box. If the die has no view yet
 * and is not bound for the general supply, the coroutine spawns one at a panel picked by the move
 * reason. It then chooses an end position and scale from the destination, tweens the die there or
 * shrinks it away, and refreshes the panels the move touches. _movingDice and _moveTargets track
 * dice in flight, FinishedMovingDie clears both, and IsAnimatingDie reports whether any remain.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DiceMaster;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
	public class MoveDieActionView : GameActionView
	{
		public HeroesPanel HeroesPanel;
		public DiceSupplyPanel DiceSupplyPanel;
		public HeroicDieConverter HeroicDieConverter;
		public LevelPanel LevelPanel;
		public EncounterPanel EncounterPanel;
		public ExplorationPanel ExplorationPanel;
		public BossFightPanel BossFightPanel;
		public ResistPoisonPanel ResistPoisonPanel;

		public GameObject ExileFireParticlePrefab;
		public float ExileFireParticleHideDelay;
		public float ExileFireParticleDuration;

		/// <summary>
		/// Scale a newly spawned die starts from, and also the scale a die shrinks to before its
		/// view is removed.
		/// </summary>
		public float InitialDieScale = 0.01f;

		#region IGameActionView implementation
		/// <summary>
		/// True from the moment AnimateMoveDie adds a die to _movingDice until FinishedMovingDie
		/// removes it, for any die.
		/// </summary>
		public bool IsAnimatingDie {
			get { return _movingDice.Count > 0; }
		}
		#endregion

		/// <summary>
		/// Dice whose animation has started but not finished; AnimateMoveDie polls this set so a
		/// second move of the same die waits its turn.
		/// </summary>
		readonly HashSet<Die> _movingDice = new HashSet<Die>();
		/// <summary>
		/// Target positions of dice currently tweening; the values are passed to
		/// GetNextPoolPosition along with the die type when a pool position is chosen.
		/// </summary>
		readonly Dictionary<Die, Vector3> _moveTargets = new Dictionary<Die, Vector3>();

		#region implemented abstract members of GameActionView

		public override void DidPerformAction(GameAction action) {
			var move = action as MoveDieAction;

			ODDSocialHelper.CheckMoveDieAction(move);

			// The animation coroutine is wrapped by AnimateThenFinishProcessing together with the
			// action itself.
			StartCoroutine(AnimateThenFinishProcessing(AnimateMoveDie(move), action));
		}

		#endregion

		private IEnumerator AnimateMoveDie(MoveDieAction move) {

			Die die = move.DieBeingMoved;

			Debug.LogFormat("MoveDieActionView: {0}", die);

			// Waits frame by frame while this die is still animating, so two moves of one die
			// never run their tweens at once.
			while (_movingDice.Contains(die)) {
				yield return null;
			}

			Debug.LogFormat("MoveDieActionView: Moving {0} from {1} to {2} for {3}", die, move.FromLocationController.LocationType, move.ToLocationController.LocationType, move.MoveDieReason);

			DiceBox diceBox = GameViewController.FindDiceBox(die);

			// The die is not yet in _movingDice here, so FinishedMovingDie only clears any
			// leftover target entry before the early exit.
			if (diceBox == null) {
				Debug.LogWarning("AnimateMoveDie cannot find a dice box so cannot do anything!");
				FinishedMovingDie(die);
				yield break;
			}

			Vector3 endPosition = Vector3.zero;

			// Marked as moving before any further yield, so later moves of this die wait at the
			// loop above.
			_movingDice.Add(die);

			Dice dieView = diceBox.FindDie(die);

			float endDieScale = diceBox.DieScale;

			// Only dice without a view get one spawned, and none is spawned for a die heading to
			// the general supply; such a die falls through to the final else and finishes at once.
			if (dieView == null && move.ToLocationController.LocationType != LocationType.GeneralSupply) {

				RectTransform startRectTransform = null;

				List<Dice> diceCollection = null;

				// The reason picks where the new view appears; some cases also pick the list it
				// joins or change the scale it grows to.
				switch (move.MoveDieReason) {
				case MoveDieReason.GetBonusHeroicDie:
					startRectTransform = DiceSupplyPanel.GetComponent<RectTransform>();
					break;
				case MoveDieReason.ConvertingToHeroicDie:
					startRectTransform = HeroicDieConverter.GetComponent<RectTransform>();
					diceCollection = diceBox.ReadyToRollDice;
					break;
				case MoveDieReason.Effect:

					if (move.Source is HeroicFeatController) {
						HeroicFeatController api = move.Source as HeroicFeatController;
						SkillView skillView = HeroesPanel.FindHeroicFeatView(api);
						if (skillView != null) {
							startRectTransform = skillView.GetComponent<RectTransform>();
						}
					} else if (move.Source is EffectController) {
						EffectController ec = move.Source as EffectController;

						if (ec.OwnerSkillController != null) {
							SkillView skillView = HeroesPanel.FindSkillView(ec.OwnerSkillController);
							if (skillView != null) {
								startRectTransform = skillView.GetComponent<RectTransform>();
							}
						}
					}

					// Dice that already show a value join PoolDice, unrolled ones join
					// ReadyToRollDice; the DicePool destination below uses the same split.
					diceCollection = die.HasCurrentValue ? diceBox.PoolDice : diceBox.ReadyToRollDice;
					break;
				case MoveDieReason.GatheringDice:
				case MoveDieReason.ChangingDie:
					if (die.DieType == DieType.Heroic) {
						startRectTransform = LevelPanel.GetComponent<RectTransform>();
					} else {
						// Any non-heroic die type is cast to Item to find the owning hero's item
						// view to spawn from.
						Item item = (Item)die.DieType;
						ItemView itemView = HeroesPanel.FindItemView(move.DieOwnerHeroCardController, item);
						if (itemView != null) {
							startRectTransform = itemView.GetComponent<RectTransform>();
						}
					}
					diceCollection = diceBox.ReadyToRollDice;
					break;
				case MoveDieReason.StoringHeroicDie:
					startRectTransform = DiceSupplyPanel.GetComponent<RectTransform>();

					HeroCardController hcc = move.ToLocationController.OwnerHeroCardController;
					HeroicFeatController hfc = hcc.HeroicFeatController;
					SkillView hic = HeroesPanel.FindHeroicFeatView(hfc);

					endDieScale = hic.StoredDieScale;
					break;
				case MoveDieReason.ExileDie:
					startRectTransform = DiceSupplyPanel.GetComponent<RectTransform>();
					break;
				case MoveDieReason.HeroicFeatDiceCannotBeUsedDuringBossFight:
					if (move.Source is HeroicFeatController) {
						HeroicFeatController api = move.Source as HeroicFeatController;
						SkillView skillView = HeroesPanel.FindHeroicFeatView(api);
						if (skillView != null) {
							startRectTransform = skillView.GetComponent<RectTransform>();
						}
					}
					break;
				case MoveDieReason.ResistPoison:
					startRectTransform = DiceSupplyPanel.GetComponent<RectTransform>();
					// A resist-poison die grows to twice the box scale, and the resist panel is
					// shown and configured for the current game.
					endDieScale = diceBox.DieScale * 2.0f;
					ResistPoisonPanel.gameObject.SetActive(true);
					ResistPoisonPanel.Configure(move.GameController);
					break;
				case MoveDieReason.Debugging:
					startRectTransform = DiceSupplyPanel.GetComponent<RectTransform>();
					break;
				default:
					Debug.LogWarning("Unhandled MoveDieReason: " + move.MoveDieReason);
					Debug.Break();
					break;
				}

				// startRectTransform can still be null here, for example when no matching skill
				// view was found or the reason was unhandled.
				dieView = diceBox.SpawnDieAt(die, startRectTransform);

				// The new view starts at InitialDieScale and grows to endDieScale over
				// AddDieDuration.
				dieView.transform.localScale = Vector3.one * InitialDieScale;

				dieView.transform.DOScale(endDieScale, GameConstants.AddDieDuration);

				if (diceCollection != null) {
					diceCollection.Add(dieView);
				}
			}

			if (dieView != null) {

				// doMove false leaves the view in place; doScaleAfterwards shrinks it to
				// InitialDieScale and then removes it from the box.
				bool doMove = true;
				bool doScaleAfterwards = false;
				// Reset to the box default, because the spawn scale only applied to the grow
				// tween; destination cases may override it again.
				endDieScale = diceBox.DieScale;

				switch (move.ToLocationController.LocationType) {
				case LocationType.ChallengeBox:

					ChallengeBoxController cbc = move.ToLocationController as ChallengeBoxController;

					ChallengeBoxView cbv = GameViewController.FindChallengeBoxView(cbc);

					// Only a die arriving from the general supply is tweened into the box; any
					// other source leaves the view where it is.
					if (move.FromLocationController.IsGeneralSupply) {
						endPosition = cbv.GetPlacedDieLocation(die, diceBox);
						endDieScale = cbv.GetPlacedDieScale();
					} else {
						doMove = false;
					}

					// A fully covered box plays a damage animation on the boss or encounter card.
					// The type comes from the box, else from the die; for Heroic, the current
					// peril option's box type wins when set, so a null box type, a Heroic die and
					// a peril box of type X give X.
					if (cbc.IsFullyCovered) {
						DieType dt = cbc.DieType ?? die.DieType;
						if (dt == DieType.Heroic) {
							PerilOptionController pointMeOptionController = move.GameController.CurrentPerilOptionController;
							if (pointMeOptionController != null && pointMeOptionController.ChallengeBoxController != null) {
								if (pointMeOptionController.ChallengeBoxController.DieType.HasValue) {
									dt = pointMeOptionController.ChallengeBoxController.DieType.Value;
								}
							}
						}

						CardView dcv;

						if (move.GameController.IsCurrentChallengeBoss()) {
							dcv = BossFightPanel.DungeonCardView;
						} else {
							dcv = EncounterPanel.CardView;
						}

						StartCoroutine(dcv.ShowDamageAnimation(dt));
					}

					if (cbc.IsMultiBox) {
						cbv.UpdateNumberLabel();
					}

					break;
				case LocationType.DicePool:

					List<Dice> poolDice = die.HasCurrentValue ? diceBox.PoolDice : diceBox.ReadyToRollDice;

					if (!poolDice.Contains(dieView)) {
						poolDice.Add(dieView);
					}

					if (move.MoveDieReason == MoveDieReason.ResistPoison) {
						endPosition = diceBox.GetDieLocalPosition(ResistPoisonPanel.DieLocation);
					} else {
						endPosition = diceBox.GetNextPoolPosition(die.DieType, _moveTargets.Values);
					}

					// The die the player is dragging is not tweened, so the drag is not
					// overridden.
					if (dieView.GetComponent<GameDie>() == GameDie.DieBeingDragged) {
						doMove = false;
					}
					break;
				case LocationType.GeneralSupply:

					RectTransform dsRectTransform = DiceSupplyPanel.GetComponent<RectTransform>();

					endPosition = diceBox.GetDieLocalPosition(dsRectTransform);

					// Dice returning to the supply move toward the supply panel while shrinking,
					// and are removed from the box when the shrink ends.
					doScaleAfterwards = true;

					// When discarding, the view that caused the discard bounces: the dungeon card
					// title for a floor source, or the foe effect or boss effect panel for an
					// effect source.
					if (move.MoveDieReason == MoveDieReason.DiscardingDice) {
						if (move.SourceDungeonFloorController != null) {
							
							BounceView(EncounterPanel.DungeonCardView.TitleHeading.gameObject);

						} else if (move.Source is EffectController) {
							EffectController ec = move.Source as EffectController;
							if(ec.OwnerController is EncounterCardController) {
								FoeEffectView fev = EncounterPanel.CardView.ChallengeView.FoeEffectView;
								if(fev != null) {
									BounceView(fev.gameObject);
								}
							}else if(ec.OwnerController is BossController) {

								BounceView(BossFightPanel.EffectPanel.gameObject);

							}

						}
					}

					break;
				case LocationType.Payment:

					doMove = false;

					break;
				case LocationType.Storage:

					HeroCardController heroCardController = move.ToLocationController.OwnerHeroCardController;
					HeroicFeatController hfc = heroCardController.HeroicFeatController;
					SkillView hic = HeroesPanel.FindHeroicFeatView(hfc);

					endPosition = hic.GetStoredDieLocation(die, diceBox);
					endDieScale = hic.StoredDieScale;
					break;
				case LocationType.OutOfGame:

					// An exiled die grows to double scale at local (0, 3, 0) for the fire effect
					// below; other dice leave toward the supply panel and shrink, and a departing
					// poison die hides the resist panel.
					if (move.MoveDieReason == MoveDieReason.ExileDie) {
						endDieScale = diceBox.DieScale * 2.0f;
						endPosition = new Vector3(0, 3, 0);
					} else {

						RectTransform inPlayRT = DiceSupplyPanel.GetComponent<RectTransform>();

						endPosition = diceBox.GetDieLocalPosition(inPlayRT);

						doScaleAfterwards = true;

						if (die.DieType == DieType.Poison) {
							ResistPoisonPanel.gameObject.SetActive(false);
						}
					}

					break;
				default:
					Debug.LogWarning("Unhandled MoveDieAction destination: " + move.ToLocationController.LocationType);
					Debug.Break();
					break;
				}

				// The supply panel is refreshed from whichever end of the move is the general
				// supply, the source side first.
				if (move.FromLocationController.IsGeneralSupply) {
					DiceSupplyPanel.Configure(move.FromLocationController);
				} else if (move.ToLocationController.IsGeneralSupply) {
					DiceSupplyPanel.Configure(move.ToLocationController);
				}

				if (doMove) {

					if (move.FromLocationController.IsGeneralSupply) {

						EffectsHelper.PlayEffect("GatherDice");

					} else if (move.MoveDieReason == MoveDieReason.DiscardingDice || (move.FromLocationController.IsDicePool && move.MoveDieReason == MoveDieReason.ReturningToGeneralSupply)) {

						EffectsHelper.PlayEffect("DiscardDice");

					}

					// The move tween's completion clears tracking; when the shrink tween also
					// runs, its second FinishedMovingDie call has no effect.
					dieView.transform.DOLocalMove(endPosition, GameConstants.AddDieDuration).OnComplete(() => {
						FinishedMovingDie(die);
					});

					// With doScaleAfterwards the shrink tween below sets the scale instead.
					if (!doScaleAfterwards) {
						dieView.transform.DOScale(endDieScale, GameConstants.AddDieDuration);
					}

					// Recorded so pool positions chosen for other dice while this one is still
					// tweening can take it into account.
					_moveTargets[die] = endPosition;
				}

				if (doScaleAfterwards) {

					dieView.transform.DOScale(InitialDieScale, GameConstants.AddDieDuration).OnComplete(() => {
						diceBox.RemoveDie(dieView);
						FinishedMovingDie(die);
					});

				}

				// Leaving a multi-box re-lays out the dice still placed there, if this move
				// removes a die, and refreshes its count label.
				if (move.FromLocationController is ChallengeBoxController) {
					ChallengeBoxController cbc = move.FromLocationController as ChallengeBoxController;

					if (cbc.IsMultiBox) {
						ChallengeBoxView cbv = GameViewController.FindChallengeBoxView(cbc);
						if (cbv != null) {

							if (move.IsRemovingDieFromChallengeBox) {
								cbv.UpdatePlacedDiceLocations(GameViewController.ActiveDiceBoxes);
							}

							cbv.UpdateNumberLabel();
						}

					}

				}

				// Leaving heroic feat storage re-lays out the stored dice on every active hero
				// panel.
				if (move.FromLocationController.IsHeroicFeatStorage) {
					foreach (HeroPanel hp in HeroesPanel.ActiveHeroPanels) {
						hp.HeroicFeatView.RepositionStoredDice(diceBox);
					}
				}



				if (doMove) {

					// Waits only when a move tween was started.
					yield return new WaitForSeconds(GameConstants.AddDieDelay);
				}

				// Exile sequence: reset rotation, bounce the boss or floor effect that exiled the
				// die, wait out the move, attach fire particles, hide the mesh after a delay, then
				// remove the view once the particles finish.
				if (move.MoveDieReason == MoveDieReason.ExileDie) {

					dieView.transform.rotation = Quaternion.identity;

					if (move.Source is ExileDiceEffectController) {
						ExileDiceEffectController edec = move.Source as ExileDiceEffectController;

						if (edec.OwnerBossController != null) {

							BounceView(BossFightPanel.EffectPanel.gameObject);

						} else if (edec.OwnerDungeonFloorController != null) {

							DungeonFloorController dungeonFloorController = edec.OwnerDungeonFloorController;

							FoeEffectView foeEffectView = ExplorationPanel.DungeonCardPanel.ChallengeView.FindFloorEffectView(dungeonFloorController);

							BounceView(foeEffectView.gameObject);
						}

					}

					yield return new WaitForSeconds(GameConstants.AddDieDuration);

					Instantiate(ExileFireParticlePrefab, dieView.transform);

					EffectsHelper.PlayEffect("ExileDie");

					yield return new WaitForSeconds(ExileFireParticleHideDelay);

					dieView.GetComponent<GameDie>().MeshRenderer.enabled = false;

					yield return new WaitForSeconds(ExileFireParticleDuration);

					diceBox.RemoveDie(dieView);
				}

				// With neither a move nor a shrink tween there is no OnComplete to clear tracking,
				// so it is done here.
				if (!doMove) {
					if (!doScaleAfterwards) {
						FinishedMovingDie(die);
						yield break;
					}
				}

			} else {
				FinishedMovingDie(die);
				yield break;
			}
		}

		/// <summary>
		/// Removes the die from both collections; calling it for a die that is absent from either
		/// has no effect.
		/// </summary>
		void FinishedMovingDie(Die die) {
			if (_movingDice.Contains(die)) {
				_movingDice.Remove(die);
			}

			if (_moveTargets.ContainsKey(die)) {
				_moveTargets.Remove(die);
			}
		}

	}
}

/*
 * Drives the exploration screen. It mirrors the game's door area into a fixed row of door views
 * and passes explore and door clicks back to the engine through stored completion handlers. It
 * also plays coroutine animations for exploring and for opening a door. An activation call stores
 * a handler and sets which controls are enabled, the matching click invokes it, and Deactivate
 * clears it. ConfigureWithGame is the shared refresh step that both configure paths and the end of
 * the explore animation go through. The animations load additive scenes by name, wait a frame
 * before looking up their controller object, and unload the scene when done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace Handelabra.OneDeckDungeon.View
{
    public class ExplorationPanel : MonoBehaviour
    {
        /// <summary>
        /// Set by ConfigureWithExploreActivation and used once by ExploreClicked, which nulls it so
        /// further clicks do nothing until the next activation.
        /// </summary>
        [NonSerialized]
        private Action _exploreCompletionHandler;
        /// <summary>
        /// The two select-card handlers are stored apart by SelectCardsReason, and DoorClicked
        /// prefers the discard handler when both are set.
        /// </summary>
        [NonSerialized]
        private Action<CardController> _selectCardOpenOrEnterCompletionHandler;
        private Action<CardController> _selectCardToDiscardCompletionHandler;

        public Image DoorGridBackground;
        public DoorView[] DoorViews;
        public Button ExploreButton;
        public GameObject[] ExploreButtonIndicators;
        public Color EmptyBackgroundColor;
        public Color NotEmptyBackgroundColor;
        public EncounterPanel EncounterPanel;
        public HourglassView HourglassView;
        public DungeonCardView DungeonCardPanel;
        public Camera UICamera;
        public float DoorViewportAnimationDuration;
        public RawImage DoorRawImage;
        public RenderTexture DoorRenderTexture;
        public CanvasGroup CanvasGroup;
        public RectTransform MainPanel;
        public Color TemporaryDoorColor;

        public void ConfigureWithGame(GameController gc)
        {
            // Door views are matched to door-area cards by index.
            for (int i = 0; i < DoorViews.Length; i++)
            {
                var doorView = DoorViews[i];
                doorView.transform.localScale = Vector3.one;

                // ElementAtOrDefault gives null past the end of the list, so with two cards and
                // four views, views 2 and 3 are configured empty.
                var card = gc.DoorArea.CardControllers.ElementAtOrDefault(i);
                if (card == null)
                {
                    doorView.ConfigureEmpty();
                }
                else
                {
                    // The "as" cast yields null for a card that is not an EncounterCardController,
                    // and that null is what ConfigureWithCard receives.
                    doorView.ConfigureWithCard(card as EncounterCardController);
                }
            }
            this.DungeonCardPanel.Configure(gc.DungeonCardController, true, null);
        }

        public void ConfigureWithExploreActivation(ExploreActivation activation, Action completionHandler)
        {
            this._exploreCompletionHandler = completionHandler;
            var doorCount = activation.GameController.GetMaximumNumberOfDoors();
            // Only the first doorCount indicators are lit; e.g. a maximum of 3 doors with 4
            // indicators lights indices 0 to 2.
            for (int i = 0; i < ExploreButtonIndicators.Length; i++)
            {
                this.ExploreButtonIndicators[i].SetActive(i < doorCount);
            }
            UpdateActivationEnabled(activation);
            ConfigureWithGame(activation.GameController);
        }

        public void UpdateActivationEnabled(ExploreActivation activation)
        {
            this.ExploreButton.interactable = activation.IsEnabled;
        }

        public DoorView FindDoorView(EncounterCardController card)
        {
            // Returns null when no view currently holds the given card.
            return DoorViews.FirstOrDefault(d => d.Card == card);
        }

        public IEnumerator AnimateExploreAction(ExploreAction action)
        {
            // This preference picks between the full animated sequence and a branch that only
            // decrements the hourglass deck. Both branches end by refreshing the doors from the
            // game state.
            bool showAnimation = PlayerPrefsX.GetBool("ShowExploreAnimation", GameConstants.ShowExploreAnimationDefaultValue);
            AudioObject torchEffect = null;
            if (showAnimation)
            {
                // delay starts at one move duration and loses one interval per explored door, so
                // the total wait before the torch stage stays one move duration while the
                // intervals fit in it; e.g. duration 1.0, interval 0.25 and two doors give 0.25 +
                // 0.25 + 0.5.
                float delay = GameConstants.DoorIconMoveDuration;
                var tempDoors = new List<DoorView>();
                for (int i = 0; i < DoorViews.Length; i++)
                {
                    var view = DoorViews[i];
                    var card = action.GameController.DoorArea.CardControllers.ElementAtOrDefault(i);
                    // Only doors in this action's DoorsExplored get a flying copy, with the card
                    // compared by its encounter value.
                    if (card != null && action.DoorsExplored.Contains(card.ToEncounter()))
                    {
                        // The copy is parented under the hourglass, starts at its centre at a
                        // tenth of full size, and tweens to the real door's world position.
                        // Sorting order 200 + i lifts it over the rest of the UI and draws later
                        // doors over earlier ones.
                        var tempDoor = Instantiate<DoorView>(view, this.HourglassView.transform);
                        tempDoors.Add(tempDoor);
                        tempDoor.DoorImage.color = this.TemporaryDoorColor;
                        tempDoor.transform.localScale = Vector3.one * 0.1f;
                        tempDoor.transform.localPosition = Vector3.zero;
                        tempDoor.GetComponent<RectTransform>().sizeDelta = new Vector2(260, 186);
                        tempDoor.Canvas.overrideSorting = true;
                        tempDoor.Canvas.sortingOrder = 200 + i;
                        // One card leaves the hourglass deck per explored door, the same count as
                        // in the non-animated branch.
                        this.HourglassView.DecrementDeck(false);
                        var moveDuration = GameConstants.DoorIconMoveDuration;
                        tempDoor.transform.DOScale(1f, moveDuration);
                        tempDoor.transform.DOMove(view.transform.position, moveDuration);
                        yield return new WaitForSeconds(GameConstants.DoorIconMoveInterval);
                        EffectsHelper.PlayEffect("DoorAdded");
                        delay -= GameConstants.DoorIconMoveInterval;
                    }
                }
                yield return new WaitForSeconds(delay);

                yield return new WaitForSeconds(GameConstants.GetAnimationDuration(0.3f));
                // A non-async LoadScene only finishes on the next frame, which is why the frame is
                // yielded before the scene's root objects are read.
                var torchScene = SceneManager.GetSceneByName("ExploreAnimation");
                if (!torchScene.isLoaded)
                {
                    SceneManager.LoadScene("ExploreAnimation", LoadSceneMode.Additive);
                    torchScene = SceneManager.GetSceneByName("ExploreAnimation");
                }
                yield return null;
                // First throws if the scene has no root object with this name.
                var animationController = torchScene.GetRootGameObjects().First(g => g.name == "ExploreAnimationController")
                    .GetComponent<ExploreAnimationController>();
                // The torch sound follows the speed factor: 2.5 or more picks the fastest, 1.5 up
                // to 2.5 the fast one, 0.75 or less the slow one, and anything between 0.75 and
                // 1.5 the normal one.
                if (GameConstants.AnimationSpeedFactor >= 2.5)
                {
                    torchEffect = EffectsHelper.PlayEffect("TorchWaveFaster");
                }
                else if (GameConstants.AnimationSpeedFactor >= 1.5)
                {
                    torchEffect = EffectsHelper.PlayEffect("TorchWaveFast");
                }
                else if (GameConstants.AnimationSpeedFactor <= 0.75)
                {
                    torchEffect = EffectsHelper.PlayEffect("TorchWaveSlow");
                }
                else
                {
                    torchEffect = EffectsHelper.PlayEffect("TorchWave");
                }
                animationController.RunAnimation(action);
                yield return null;
                // Each temporary door destroys its own GameObject when its fade completes.
                foreach (var door in tempDoors)
                {
                    door.DoorImage.DOFade(0f, GameConstants.FadeDuration)
                        .OnComplete(() =>
                        {
                            Destroy(door.gameObject);
                        });
                }
                
                // The coroutine keeps running for the scaled length of the scene's animation
                // before the real doors are refreshed.
                yield return new WaitForSeconds(GameConstants.GetAnimationDuration(animationController.AnimationDuration));
            }
            else
            {
                for (int i = 0; i < DoorViews.Length; i++)
                {
                    var card = action.GameController.DoorArea.CardControllers.ElementAtOrDefault(i);
                    if (card != null && action.DoorsExplored.Contains(card.ToEncounter()))
                    {
                        this.HourglassView.DecrementDeck(false);
                    }
                }
            }
            // Runs in both branches so the real door views show the newly explored cards.
            ConfigureWithGame(action.GameController);
            if (showAnimation)
            {
                yield return null;
                // The unload is started but not awaited. The torch sound is faded only if it is
                // still playing.
                SceneManager.UnloadSceneAsync("ExploreAnimation");
                if (torchEffect != null && torchEffect.IsPlaying())
                {
                    torchEffect.FadeOut(0.3f);
                }
            }
        }

        public void ExploreClicked()
        {
            // One-shot: the handler is cleared after its call.
            if (this._exploreCompletionHandler != null)
            {
                this._exploreCompletionHandler();
                this._exploreCompletionHandler = null;
            }
        }

        /// <summary>
        /// Clears the pending explore handler and hides every indicator.
        /// </summary>
        public void Deactivate(ExploreActivation activation)
        {
            this._exploreCompletionHandler = null;
            foreach (var indicator in this.ExploreButtonIndicators)
            {
                indicator.SetActive(false);
            }
        }

        public void ConfigureWithSelectCardActivation(SelectCardActivation activation, Action<CardController> completionHandler)
        {
            // The reason decides which of the two handlers this activation fills.
            if (activation.SelectCardReason == SelectCardsReason.OpeningOrEnteringDoor)
            {
                this._selectCardOpenOrEnterCompletionHandler = completionHandler;
            }
            else
            {
                this._selectCardToDiscardCompletionHandler = completionHandler;
            }
            // ConfigureWithGame runs first, so the enabled check below compares the choices
            // against the door views as just configured from the game.
            ConfigureWithGame(activation.GameController);
            UpdateActivationEnabled(activation);
        }

        public void Deactivate(SelectCardActivation activation)
        {
            // Only the handler for this activation's reason is cleared, but every door button is
            // disabled.
            if (activation.SelectCardReason == SelectCardsReason.OpeningOrEnteringDoor)
            {
                _selectCardOpenOrEnterCompletionHandler = null;
            }
            else
            {
                _selectCardToDiscardCompletionHandler = null;
            }
            foreach (var doorView in DoorViews)
            {
                doorView.Button.interactable = false;
            }
        }

        public void UpdateActivationEnabled(SelectCardActivation activation)
        {
            foreach (var doorView in DoorViews)
            {
                // A door is clickable only while the activation is enabled and its card is among
                // the choices.
                doorView.Button.interactable = activation.IsEnabled
                    && activation.CardChoices.Contains(doorView.Card);
                // overrideSorting is reset on every view and turned back on only for choosable
                // doors in a discard selection, so those canvases draw with their own sorting
                // order.
                doorView.Canvas.overrideSorting = false;
                if (activation.SelectCardReason == SelectCardsReason.DiscardingDoor
                    && activation.CardChoices.Contains(doorView.Card))
                {
                    doorView.Canvas.overrideSorting = true;
                }
            }
        }

        public void DoorClicked(DoorView view)
        {
            // Handlers are not cleared here, so repeated clicks call them again until Deactivate
            // runs.
            if (this._selectCardToDiscardCompletionHandler != null)
            {
                this._selectCardToDiscardCompletionHandler(view.Card);
            }
            else if (this._selectCardOpenOrEnterCompletionHandler != null)
            {
                this._selectCardOpenOrEnterCompletionHandler(view.Card);
            }
        }

        public IEnumerator AnimateOpenDoorAction(OpenDoorAction action)
        {
            // The encounter panel is filled with the door's card and set for one hero before any
            // transition, so it is ready whether or not the animation plays.
            this.EncounterPanel.ConfigureWithCard(action.DoorBeingOpened, action.GameController.DungeonCardController);
            this.EncounterPanel.ConfigureForHeroes(1, false);
            bool showAnimation = PlayerPrefsX.GetBool("ShowOpenDoorAnimation", GameConstants.ShowOpenDoorAnimationDefaultValue);
            // Nothing happens unless this panel is active and the encounter panel is not yet
            // shown.
            if (this.gameObject.activeSelf && !this.EncounterPanel.gameObject.activeSelf)
            {
                if (showAnimation)
                {
                    // e.g. a foe door from the ForestOfShadows expansion loads
                    // "OpenDoorFoeAnimationFoS".
                    string sceneName = action.DoorBeingOpened.IsFoe ? "OpenDoorFoeAnimation" : "OpenDoorPerilAnimation";
                    if (action.DoorBeingOpened.ExpansionIdentifier == "ForestOfShadows")
                    {
                        sceneName += "FoS";
                    }
                    var doorScene = SceneManager.GetSceneByName(sceneName);
                    if (!doorScene.isLoaded)
                    {
                        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
                        doorScene = SceneManager.GetSceneByName(sceneName);
                    }
                    yield return null;
                    var animationController = doorScene.GetRootGameObjects().First(g => g.name == "EncounterAnimationController")
                        .GetComponent<EncounterAnimationController>();
                    var doorEffect = EffectsHelper.PlayEffect("DoorOpen");
                    AudioObject footstepsEffect = null;
                    if (
                    action.DoorBeingOpened.ExpansionIdentifier == "ForestOfShadows"
)
                    {
                        footstepsEffect = EffectsHelper.PlayEffect("Footsteps-ForestOfShadows", true, 1f, GameConstants.GetAnimationDuration(0.2f));
                    }
                    else
                    {
                        footstepsEffect = EffectsHelper.PlayEffect("Footsteps", true, 1f, GameConstants.GetAnimationDuration(0.2f));
                    }
                    // First throws if no view holds the opened card. The scene camera first draws
                    // only inside the door's screen rect, then after a scaled 0.2 s widens to the
                    // whole door grid while this panel fades out.
                    DoorView doorView = DoorViews.First(d => d.Card == action.DoorBeingOpened);
                    var doorRect = UICamera.RectTransformToScreenSpace(doorView.GetComponent<RectTransform>());
                    animationController.Camera.pixelRect = doorRect;
                    animationController.RunAnimation(action);
                    yield return new WaitForSeconds(GameConstants.GetAnimationDuration(0.2f));
                    var gridRect = UICamera.RectTransformToScreenSpace(DoorGridBackground.GetComponent<RectTransform>());
                    var viewportDuration = GameConstants.GetAnimationDuration(this.DoorViewportAnimationDuration);
                    animationController.Camera.DOPixelRect(gridRect, viewportDuration);
                    this.CanvasGroup.DOFade(0f, viewportDuration);
                    yield return new WaitForSeconds(viewportDuration);
                    if (doorEffect != null)
                    {
                        doorEffect.FadeOut(GameConstants.GetAnimationDuration(1));
                    }
                    if (footstepsEffect != null)
                    {
                        footstepsEffect.FadeOut(GameConstants.GetAnimationDuration(2));
                    }
                    // arrivalTime is what remains of the scene animation after the widening and
                    // the final hold; e.g. a 4 s animation, 1 s hold and 0.5 s widening leave 2.5
                    // s.
                    var arrivalTime = GameConstants.GetAnimationDuration(animationController.AnimationDuration) - GameConstants.OpenDoorHoldImageDuration - viewportDuration;
                    yield return new WaitForSeconds(arrivalTime);
                    if (action.DoorBeingOpened.ChallengeController != null)
                    {
                        var challengeID = action.DoorBeingOpened.ChallengeController.Identifier;
                        EffectsHelper.PlayEffect("Challenge-"+ challengeID);
                    }
                    yield return new WaitForSeconds(GameConstants.OpenDoorHoldImageDuration);
                    var moveDuration = GameConstants.OpenDoorImageMoveDuration;
                    var imageRect = UICamera.RectTransformToScreenSpace(this.EncounterPanel.CardView.CardImage.GetComponent<RectTransform>());
                    // The camera rect then shrinks onto the encounter card image, so the 3D view
                    // lands where the card will appear.
                    animationController.Camera.DOPixelRect(imageRect, moveDuration);
                    yield return new WaitForSeconds(moveDuration);
                    this.EncounterPanel.gameObject.SetActive(true);
                    var encounterGroup = this.EncounterPanel.GetComponent<CanvasGroup>();
                    encounterGroup.alpha = 0f;
                    // One last full-rect frame is rendered into DoorRenderTexture before the
                    // camera is disabled and its scene unloaded. DoorRawImage shows that frame in
                    // its place and cross-fades into the encounter panel.
                    animationController.Camera.targetTexture = this.DoorRenderTexture;
                    animationController.Camera.rect = new Rect(0f, 0f, 1f, 1f);
                    animationController.Camera.Render();
                    animationController.Camera.enabled = false;
                    animationController.Camera.targetTexture = null;
                    animationController.Cleanup();
                    SceneManager.UnloadSceneAsync(sceneName);
                    DoorRawImage.gameObject.SetActive(true);
                    DoorRawImage.color = Color.white;
                    DoorRawImage.DOFade(0f, moveDuration);
                    encounterGroup.DOFade(1f, moveDuration);
                    yield return new WaitForSeconds(moveDuration);
                    // After the cross-fade this panel hides itself and sets its own alpha and the
                    // dungeon title's alpha back to 1, so it appears normally when shown again.
                    this.gameObject.SetActive(false);
                    this.CanvasGroup.alpha = 1f;
                    this.DungeonCardPanel.TitleHeading.GetComponent<CanvasGroup>().alpha = 1f;
                }
                else
                {
                    // The quick path switches panels at once with a short sound and plays the
                    // challenge sound straight away.
                    EffectsHelper.PlayEffect("DoorOpenShort");
                    this.EncounterPanel.gameObject.SetActive(true);
                    this.gameObject.SetActive(false);
                    if (action.DoorBeingOpened.ChallengeController != null)
                    {
                        var challengeID = action.DoorBeingOpened.ChallengeController.Identifier;
                        EffectsHelper.PlayEffect("Challenge-" + challengeID, true, 1f, 1f);
                    }
                }
            }
        }
    }
}

/*
 * Base view for one card. Configure empties the skill-view list, stores the controller and which
 * side is shown, sets the title, the atlas image and the background, then syncs the damage tokens.
 * Damage tokens are child objects of DamageTokenParent: AddDamageTokens and RemoveDamageTokens
 * change them by a given count, and UpdateDamageTokens matches them to the card's current state.
 * Subclasses extend Configure and Clear, and put their skill views into _skillViews for
 * RefreshSkillViews to walk. ShowDamageAnimation is a coroutine and has to be started by its
 * caller.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    public class CardView : MonoBehaviour
    {
        public TextMeshProUGUI TitleLabel;

        public Image CardImage;
        public SpriteAtlas CardImageSpriteAtlas;

        public Image DimmerImage;
        public Image BackgroundImage;
        public Sprite ForestOfShadowsBackgroundSprite;

        public GameObject AgilityDamageAnimation;
        public float AgilityDamageDuration;

        public GameObject MagicDamageAnimation;
        public float MagicDamageDuration;

        public GameObject StrengthDamageAnimation;
        public float StrengthDamageDuration;

        public ShowFullCard ShowFullCard;

        public RectTransform DamageTokenParent;
        public GameObject DamageTokenPrefab;
        public Sprite PreventDamageSprite;

        public bool ShowSkillAvailability;

        /// <summary>
        /// Filled by subclasses during Configure. The base Clear only empties the list and leaves
        /// the view objects in place; EncounterCardView also destroys them.
        /// </summary>
        protected List<SkillView> _skillViews = new List<SkillView>();

        public CardController Card { get; private set; }

        public bool ShowingFront { get; private set; }

        public IEnumerable<SkillView> SkillViews
        {
            get
            {
                return _skillViews;
            }
        }

        /// <summary>
        /// Clear runs first so a reused view drops the skill views of its previous card. Card must
        /// be set before UpdateDamageTokens, because that method reads Card to pick the wound
        /// count.
        /// </summary>
        public virtual void Configure(CardController controller, bool frontSide)
        {
            Clear();

            Card = controller;

            ShowingFront = frontSide;
            
            if (TitleLabel != null)
            {
                TitleLabel.text = controller.Title;
            }

            //set the card image
            if (CardImage != null && CardImageSpriteAtlas != null)
            {
                // The atlas sprite is looked up by the card's Identifier. Subclasses may overwrite
                // it afterwards; EncounterCardView uses the challenge's identifier instead.
                CardImage.sprite = CardImageSpriteAtlas.GetSprite(controller.Identifier);
            }

            //set forest of shadows background
            if (ForestOfShadowsBackgroundSprite != null && BackgroundImage != null)
            {
                // The expansion background is used when the card's own expansion identifier
                // matches, or when the card has none and the game runs in that mode. Otherwise the
                // background is left as it is.
                if ((controller.ExpansionIdentifier == "ForestOfShadows") || (controller.ExpansionIdentifier == null && controller.GameController.IsForestOfShadowsMode))
                {
                    BackgroundImage.sprite = ForestOfShadowsBackgroundSprite;
                }
            }
            
            //set the initial number of damages
            UpdateDamageTokens();
        }

        public virtual void Clear()
        {
            _skillViews.Clear();
        }
        
        /// <summary>
        /// Waits 0.3 seconds, then plays the sound effect named from the die type (Magic gives
        /// "Damage-Magic"). It then shows the matching animation object for its configured duration
        /// and hides it again. For a die type other than the three listed, only the sound plays.
        /// </summary>
        public IEnumerator ShowDamageAnimation(DieType type)
        {
            //add wait time while other card views damage
            yield return new WaitForSeconds(0.3f);

            EffectsHelper.PlayEffect("Damage-" + type);

            GameObject animation = null;
            float duration = 0;
            switch (type)
            {
                case DieType.Agility:
                    animation = AgilityDamageAnimation;
                    duration = AgilityDamageDuration;
                    break;
                case DieType.Magic:
                    animation = MagicDamageAnimation;
                    duration = MagicDamageDuration;
                    break;
                case DieType.Strength:
                    animation = StrengthDamageAnimation;
                    duration = StrengthDamageDuration;
                    break;
            }

            if (animation != null)
            {
                animation.SetActive(true);

                yield return new WaitForSeconds(duration);

                animation.SetActive(false);

                yield return null;
            }
        }

        /// <summary>
        /// Appends tokens and never removes any, and it does nothing when the parent or the prefab
        /// is unassigned. Tokens made with enableImage false still count as children, but
        /// NumberOfVisibleDamageTokens skips them.
        /// </summary>
        public void AddDamageTokens(int number, bool enableImage = true, TakeDamageAction action = null)
        {
            if (DamageTokenParent != null && DamageTokenPrefab != null)
            {
                Debug.Log("AddDamageTokens: " + number, this);

                bool prevent = false;
                // When all damage to the Caliana hero was prevented, tokens are drawn for the
                // original amount with the prevent sprite. For example, 3 damage fully prevented
                // arrives as 0 and gives 3 prevent tokens.
                if (number == 0 && action != null && action.HeroTakingDamage != null && action.HeroTakingDamage.Identifier == Constants.CalianaHeroIdentifier)
                {
                    number = action.OriginalAmountOfDamage;
                    prevent = true;
                    Debug.Log("It's Caliana! Prevented: " + number);
                }

                for (int i=0; i<number; i++)
                {
                    GameObject token = Instantiate(DamageTokenPrefab, DamageTokenParent);

                    token.SetActive(true);
                    
                    Image impactImage = token.GetComponent<Image>();
                    impactImage.enabled = enableImage;

                    if (prevent)
                    {
                        impactImage.sprite = PreventDamageSprite;
                    }
                }
            }            
        }

        /// <summary>
        /// Removes from the last child backwards. The childCount check stops early, so asking for
        /// more tokens than exist is harmless.
        /// </summary>
        public void RemoveDamageTokens(int number)
        {
            if (DamageTokenParent != null && DamageTokenPrefab != null)
            {
                for (int i = 0; i < number; i++)
                {
                    if (DamageTokenParent.childCount > 0)
                    {
                        Transform token = DamageTokenParent.GetChild(DamageTokenParent.childCount - 1);
                        // Destroy takes effect only later in the frame, so the token is detached
                        // first to drop it from childCount right away.
                        token.SetParent(null);
                        Destroy(token.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the number of damage tokens with the amount of wounds. Any discrepancy is fixed by removing damage, or adding damage.
        /// </summary>
        public void UpdateDamageTokens(bool enableImage = true)
        {
            // The target count depends on the card type: hero wounds, or for Caliana the damage
            // prevented this turn or round; the boss's wounds for a dungeon; NumberOfTokens for
            // stairs; 0 for any other type, which removes every token. For example, 2 tokens with
            // a target of 5 adds 3, and with a target of 1 removes 1.
            if (DamageTokenParent != null && DamageTokenPrefab != null)
            {
                //get the amount of wounds the card has
                int currentWounds = 0;
                if (Card is HeroCardController)
                {

                    HeroCardController hero = Card.ToHero();
                    currentWounds = hero.Wounds;

                    if (hero.Identifier == Constants.CalianaHeroIdentifier)
                    {
                        //if caliana, show prevented damage this turn/round
                        WhimsicalityHeroicFeatController controller = hero.HeroicFeatController as WhimsicalityHeroicFeatController;
                        currentWounds = controller.GetAmountOfDamagePreventedThisTurnOrRound();
                    }
                }
                else if (Card is DungeonCardController)
                {
                    currentWounds = Card.ToDungeon().BossController.Wounds;
                }
                else if (Card is StairsCardController)
                {
                    currentWounds = Card.ToStairs().NumberOfTokens;
                }

                while (DamageTokenParent.childCount < currentWounds)
                {
                    GameObject token = Instantiate(DamageTokenPrefab, DamageTokenParent);
                    token.SetActive(true);
                    Image impactImage = token.GetComponent<Image>();
                    impactImage.enabled = enableImage;

                    // Only tokens created here get the prevent sprite; tokens that already exist
                    // keep theirs.
                    if(Card.Identifier == Constants.CalianaHeroIdentifier)
                    {
                        impactImage.sprite = PreventDamageSprite;
                    }
                }

                // Detaching each token is what lowers childCount; without it this loop would never
                // end, because Destroy is deferred.
                while (DamageTokenParent.childCount > currentWounds)
                {
                    Transform token = DamageTokenParent.GetChild(DamageTokenParent.childCount - 1);
                    token.SetParent(null);
                    Destroy(token.gameObject);
                }
            }            
        }
        
        /// <summary>
        /// Counts only tokens that are active themselves and whose Image is enabled, so hidden
        /// tokens from AddDamageTokens or UpdateDamageTokens are left out.
        /// </summary>
        public int NumberOfVisibleDamageTokens()
        {
            int wounds = 0;
            if (DamageTokenParent != null)
            {
                for (int i = 0; i < DamageTokenParent.childCount; i++)
                {
                    Transform child = DamageTokenParent.GetChild(i);
                    Image impactImage = child.GetComponent<Image>();
                    if (child.gameObject.activeSelf && impactImage.enabled)
                    {
                        wounds++;
                    }
                }
            }

            return wounds;
        }

        /// <summary>
        /// Does nothing unless ShowSkillAvailability is set. Availability is updated before the
        /// text is refreshed.
        /// </summary>
        public void RefreshSkillViews()
        {
            if (ShowSkillAvailability)
            {
                foreach (SkillView skillView in SkillViews)
                {
                    //update the availability of action
                    skillView.UpdateAvailability();

                    skillView.RefreshText();
                }
            }
        }

        /// <summary>
        /// Turns off every child GraphicRaycaster and the raycast target of each child Graphic
        /// except BackgroundImage, so only the background can still catch pointer hits.
        /// GetComponentsInChildren skips inactive objects here, so children that are inactive at
        /// the time of the call keep their settings.
        /// </summary>
        public void DisableControls()
        {
            GraphicRaycaster[] raycasters = GetComponentsInChildren<GraphicRaycaster>();

            foreach(GraphicRaycaster raycaster in raycasters)
            {
                raycaster.enabled = false;
            }

            Graphic[] graphics = GetComponentsInChildren<Graphic>();

            foreach (Graphic graphic in graphics)
            {
                if(graphic != BackgroundImage)
                {
                    graphic.raycastTarget = false;
                }
            }
        }
    }
}

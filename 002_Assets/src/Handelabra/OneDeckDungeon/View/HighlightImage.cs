/*
 * Pulses a highlight Image between two colors with an endless DOTween yoyo, started in Start or
 * again through UpdateHighlightColor; SetHighlighted shows or hides the object and resets the
 * color to the start value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    [RequireComponent(typeof(Image))]
    public class HighlightImage : MonoBehaviour
    {
        public Button Button;
        public Color HighlightStartColor;
        public Color HighlightEndColor;
        public float HighlightFadeDuration;

        private void Start()
        {
            this.UpdateHighlightColor();
        }

        public void SetHighlighted(bool highlighted)
        {
            Image image = this.GetComponent<Image>();
            gameObject.SetActive(highlighted);
            image.color = HighlightStartColor;
        }

        public void UpdateHighlightColor()
        {
            Image image = GetComponent<Image>();
            image.color = HighlightStartColor;
            // Killing earlier tweens first keeps repeated calls from stacking; a loop count of -1
            // repeats until killed.
            image.DOKill();
            image.DOColor(HighlightEndColor, HighlightFadeDuration).SetLoops(-1, LoopType.Yoyo);
        }
    }
}

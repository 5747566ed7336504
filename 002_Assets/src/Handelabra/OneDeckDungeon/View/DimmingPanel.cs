/*
 * Showing activates the object and fades the image's alpha up to DimmedAlpha; hiding fades alpha
 * to zero and deactivates the object afterwards. Either can instead jump straight to its end
 * state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
    /// <summary>
    /// A translucent layer that dims the table behind a panel; shown and hidden with a fade, or at once.
    /// </summary>
    public class DimmingPanel : MonoBehaviour
    {
        public Image Image;

        public float DimmedAlpha = 0.6f;

        public void Show(bool immediately = false)
        {
            this.gameObject.SetActive(true);
            // Stops any fade still running, so a Show issued during a Hide's fade cannot be undone
            // by that fade's pending deactivation.
            this.Image.DOKill();
            if (immediately)
            {
                this.Image.color = new Color(this.Image.color.r, this.Image.color.g, this.Image.color.b, DimmedAlpha);
            }
            else
            {
                this.Image.DOFade(DimmedAlpha, GameConstants.FadeDuration);
            }
        }

        public void Hide(bool immediately = false)
        {
            this.Image.DOKill();
            if (immediately)
            {
                // An immediate hide leaves alpha as it was, so the next animated Show fades from
                // that alpha.
                this.gameObject.SetActive(false);
            }
            else
            {
                this.Image.DOFade(0f, GameConstants.FadeDuration).OnComplete(() => this.gameObject.SetActive(false));
            }
        }
    }
}

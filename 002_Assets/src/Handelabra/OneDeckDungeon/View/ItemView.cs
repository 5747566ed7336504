/*
 * Draws one item kind and its value: background and icon sprites are fetched from the atlas by
 * "ItemBackground-" and "ItemIcon-" plus the kind name, the value label takes the library color
 * keyed by that name, and an icon grid repeats the icon once per point of value. The icon image,
 * the label and the grid may each be absent.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;

namespace Handelabra.OneDeckDungeon.View
{
    public class ItemView : MonoBehaviour
    {
        public Image IconImage;
        public Image BackgroundImage;
        public TextMeshProUGUI ValueLabel;
        public SpriteAtlas HeroCardSpriteAtlas;
        public ColorLibrary TextColorLibrary;

        public GridLayoutGroup IconGrid;
        public Image[] IconGridImages;

        public void Configure(Item kind, int value)
        {
            BackgroundImage.sprite = HeroCardSpriteAtlas.GetSprite("ItemBackground-" + kind.ToString());
            Sprite iconSprite = HeroCardSpriteAtlas.GetSprite("ItemIcon-" + kind.ToString());

            if (IconImage != null)
            {
                IconImage.sprite = iconSprite;
            }

            if (ValueLabel != null)
            {
                ValueLabel.text = value.ToString();
                Color color = TextColorLibrary.colors[kind.ToString()];
                ValueLabel.color = color;
            }

            if (IconGrid != null)
            {
                for (int i = 0; i < IconGridImages.Length; i++)
                {
                    IconGridImages[i].sprite = iconSprite;
                    // Shows the first value images, so value 3 with five images leaves indices 0
                    // to 2 visible; a value above the array length shows them all.
                    IconGridImages[i].gameObject.SetActive(i < value);
                }
            }
        }
    }
}

/*
 * Sets up the boss-fight version of the fight panel from a dungeon card controller, showing the
 * side panel, the dungeon card, its consequences and a background sprite. It also lets callers
 * find the view drawn for a given challenge box.
 */
using Handelabra.OneDeckDungeon.Engine;
using Handelabra.OneDeckDungeon.Engine.Controller;
using Handelabra.OneDeckDungeon.Engine.Model;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Handelabra.OneDeckDungeon.View
{
	public class BossFightPanel : FightPanel
	{
		public GameObject SidePanel;
		public Image SidePanelBGImage;

		public DungeonCardView DungeonCardView;
		public ConsequencesPanel ConsequencesPanel;
		public Image BackgroundImage;
		public SpriteAtlas BackgroundSpriteAtlas;

		public RectTransform EffectPanel;

		public void Configure(DungeonCardController dungeon)
		{
			this.SidePanel.SetActive(true);
			this.DungeonCardView.Configure(dungeon, false);
			this.ConsequencesPanel.Configure(dungeon.GameController);
			this.ConfigureForHeroes(dungeon.GameController.NumberOfHeroes, false);
			// The atlas sprite name is the dungeon's identifier, so each dungeon needs a sprite of
			// that name.
			this.BackgroundImage.sprite = this.BackgroundSpriteAtlas.GetSprite(dungeon.Identifier);
		}

		public ChallengeBoxView FindChallengeBoxView(ChallengeBoxController box)
		{
			var view = this.DungeonCardView.ChallengeView.FindChallengeBoxView(box);
			return view;
		}
	}
}

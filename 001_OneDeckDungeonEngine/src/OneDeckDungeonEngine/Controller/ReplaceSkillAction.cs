/*
 * A game action that swaps one skill for another. The constructor records the controller's current
 * skill as OldSkill. DoAction points the controller at NewSkill and, when the old skill's owner
 * card is a hero, replaces the skill on that hero as well.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ReplaceSkillAction : GameAction
    {
        /// <summary>
        /// The SkillController that's having its Skill replaced.
        /// </summary>
        public SkillController SkillControllerBeingReplaced { get; private set; }

        /// <summary>
        /// The old Skill that's being replaced.
        /// </summary>
        public Skill OldSkill { get; private set; }

        /// <summary>
        /// The Skill that is the new Skill of SkillControllerBeingReplaced.
        /// </summary>
        public Skill NewSkill { get; private set; }

        #region Constructors

        public ReplaceSkillAction(GameController gameController, Game game, BaseController source, SkillController skillController, Skill newSkill)
            : base(gameController, game, source)
        {
            SkillControllerBeingReplaced = skillController;
            // This is captured at construction, before DoAction calls SetSkill, so it records the
            // skill being removed.
            OldSkill = (Skill)SkillControllerBeingReplaced.BaseModel;
            NewSkill = newSkill;
        }

        #endregion Constructors


        public override void DoAction()
        {
            this.SkillControllerBeingReplaced.SetSkill(NewSkill);
            HeroCard hero = OldSkill.OwnerCard.ToHero();
            // When ToHero returns null the owner card is not a hero, and only the controller is
            // updated.
            if( hero != null )
            {
                hero.ReplaceSkill(OldSkill, NewSkill);
            }
        }

        public override string ToFriendlyString()
        {
            return "Replaced skill " + OldSkill.Identifier + " with skill " + NewSkill.Identifier;
        }
    }
}

/*
 * When run, this effect replaces the skill of the controller that owns it with the skill passed to
 * the constructor.
 */
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class ReplaceSkillEffectController : EffectController
    {
        public Skill ReplacementSkill { get; private set; }

        public ReplaceSkillEffectController(GameController gameController, Effect effect, Skill replacementSkill)
            : base(gameController, effect)
        {
            this.ReplacementSkill = replacementSkill;
        }


        public override void DoEffect()
        {
            ReplaceSkill(OwnerSkillController, ReplacementSkill);
        }
    }
}

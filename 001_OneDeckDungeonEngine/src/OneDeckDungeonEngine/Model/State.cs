/*
 * Wraps one StateType as a model object; Game creates one per enum value, and ToString lists its
 * model properties by their friendly strings.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class State : BaseModel
    {
        public StateType StateType { get; private set; }

        public State(StateType stateType)
        {
            StateType = stateType;
        }

        public override string ToString()
        {
			return string.Format("[State: StateType={0}, Properties=[{1}]]", StateType, ModelProperties.ToCommaList(false, false, null, m => m.ToFriendlyString()));
        }

        protected override void Deserialize() {  }
    }
}

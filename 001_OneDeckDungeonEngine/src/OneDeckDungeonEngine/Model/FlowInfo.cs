/*
 * Describes one step of game flow: a state change, dice roll, potion, skill or heroic feat. The
 * kind is fixed by whichever constructor built the step and is exposed through the Is...
 * properties. Steps form a singly linked chain through ChildFlowInfo: adding walks to the tail,
 * and removing detaches a step found by reference and files it under its parent's
 * PreviousChildFlowInfo. ToFriendlyString renders the chain as text joined by " -> ".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    [Serializable]
    public class FlowInfo
    {
        public BaseModel Source { get; private set; }

        public FlowInfoType FlowInfoType { get; private set; }
        public bool IsChangeState { get { return FlowInfoType == Engine.FlowInfoType.ChangeState; } }
        public bool IsRollDice { get { return FlowInfoType == Engine.FlowInfoType.RollDice; } }
        public bool IsUsePotion { get { return FlowInfoType == Engine.FlowInfoType.UsePotion; } }
        public bool IsUseSkill { get { return FlowInfoType == Engine.FlowInfoType.UseSkill; } }
        public bool IsUseHeroicFeat { get { return FlowInfoType == Engine.FlowInfoType.UseHeroicFeat; } }

        public State FromState { get; private set; }
        public State ToState { get; private set; }

        private List<Die> _dice;
        public IEnumerable<Die> Dice { get { return _dice; } }

        public Skill Skill { get; private set; }

        public HeroicFeat HeroicFeat { get; private set; }

        public Potion Potion { get; private set; }

        public FlowInfo ChildFlowInfo { get; private set; }

        /// <summary>
        /// Null until first needed; both the getter below and RemoveChildFlowInfo create it on
        /// demand.
        /// </summary>
        private List<FlowInfo> _previousChildFlowInfo;
        public IEnumerable<FlowInfo> PreviousChildFlowInfo {
            get {
                if (_previousChildFlowInfo == null)
                {
                    _previousChildFlowInfo = new List<FlowInfo>();
                }
                return _previousChildFlowInfo;
            }
        }

        public FlowInfo(BaseModel source, State fromState, State toState)
        {
            Source = source;
            FlowInfoType = FlowInfoType.ChangeState;
            FromState = fromState;
            ToState = toState;
        }

        public FlowInfo(BaseModel source, IEnumerable<Die> dice)
        {
            Source = source;
            FlowInfoType = FlowInfoType.RollDice;
            // A null dice argument leaves _dice null, so Dice then returns null.
            if (dice != null)
            {
                _dice = dice.ToList();
            }
        }

        public FlowInfo(BaseModel source, Potion potion)
        {
            Source = source;
            FlowInfoType = FlowInfoType.UsePotion;
            Potion = potion;
        }

        public FlowInfo(BaseModel source, Skill skill)
        {
            Source = source;
            FlowInfoType = FlowInfoType.UseSkill;
            Skill = skill;
        }

        public FlowInfo(BaseModel source, HeroicFeat feat)
        {
            Source = source;
            FlowInfoType = FlowInfoType.UseHeroicFeat;
            HeroicFeat = feat;
        }



        /// <summary>
        /// Appends recursively at the end of the chain. Adding B and then C to A gives A -&gt; B
        /// -&gt; C.
        /// </summary>
        public void AddChildFlowInfo(FlowInfo flow)
        {
            if(ChildFlowInfo == null)
            {
                ChildFlowInfo = flow;
                return;
            }
            ChildFlowInfo.AddChildFlowInfo(flow);
        }

        /// <summary>
        /// Compares by reference down the chain. With A -&gt; B -&gt; C, removing B from A puts B
        /// into A's PreviousChildFlowInfo and sets A's child to null, so C leaves the chain
        /// together with B. A step that is not in the chain changes nothing.
        /// </summary>
        public void RemoveChildFlowInfo(FlowInfo flow)
        {
            if(ChildFlowInfo == flow)
            {
                if(_previousChildFlowInfo == null)
                {
                    _previousChildFlowInfo = new List<FlowInfo>();
                }
                _previousChildFlowInfo.Add(flow);
                ChildFlowInfo = null;
                return;
            }
            
            if(ChildFlowInfo != null)
            {
                ChildFlowInfo.RemoveChildFlowInfo(flow);
            }
        }

        /// <summary>
        /// Each step adds its own phrase and then appends its child's text. A skill step
        /// contributes no phrase of its own, so in the output it shows only as the separator.
        /// </summary>
        public string ToFriendlyString()
        {
            string friendlyString = "";
            if(IsChangeState)
            {
                // A missing FromState drops the "from" part, leaving "Change State  to " followed
                // by the target state type.
                string from = FromState != null ? "from " + FromState.StateType : "";
                friendlyString += "Change State " + from + " to "+ ToState.StateType;
            }
            else if(IsRollDice)
            {
                friendlyString += "Roll Dice (" + Dice.Select(d => { return d.ToFriendlyString(); }).ToCommaList() + ")";
            }
            else if(IsUsePotion)
            {
                friendlyString += "Use Potion (" + Potion.Identifier + ")";
            }
            else if(IsUseHeroicFeat)
            {
                friendlyString += "Use Heroic Feat (" + HeroicFeat.Identifier + ")";
            }

            if(ChildFlowInfo != null)
            {
                friendlyString += " -> " + ChildFlowInfo.ToFriendlyString();
            }
            return friendlyString;
        }


    }
}

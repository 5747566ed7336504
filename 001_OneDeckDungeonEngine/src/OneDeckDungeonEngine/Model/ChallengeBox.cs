/*
 * Models a runtime challenge box. It wraps a ChallengeBoxDefinition and lets each instance
 * override the box value, die type and armor flag. Index, consequences and the multi-box flag are
 * always read from the definition. The owner is resolved to a Challenge (directly or through a
 * PerilOption) or to a DungeonFloor, and from either of those to the owning Card. The definition
 * field is marked NonSerialized, so after deserialization it is null until SetDefinition supplies
 * it again.
 */
using System;
using System.Linq;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
	[Serializable]
    public class ChallengeBox : Location
    {
		/// <summary>
		/// While this is null, every property that reads ChallengeBoxDefinition throws: BoxIndex,
		/// the consequences, IsMultiBox, HasDynamicBoxValue, and IsArmor when it has no override.
		/// </summary>
		[field: NonSerialized]
        private ChallengeBoxDefinition _challengeBoxDefinition; //cache definition internally

        /// <summary>
        /// Static counter shared by all instances and post-incremented by each constructor, so the
        /// first box gets 0 and the next gets 1. Nothing here resets it.
        /// </summary>
        public static int InstanceIndex = 0;

        public int InstanceIdentifier { get; private set; }

        /// <summary>
        /// Null for a definition whose value was "X"; see HasDynamicBoxValue.
        /// </summary>
        public int? BoxValue { get; private set; }

        //if dieType is not set, the definition's value is used instead
        public DieType? DieType 
        { 
            get
            {
                // The constructor always calls SetDieType, so a constructed box returns _dieType
                // here, even when that is a null copied from an "any" definition. The definition
                // fallback is used only while IsDieTypeSet is false.
                return IsDieTypeSet
                    ? _dieType
                    : ChallengeBoxDefinition.DieType;
            }
        }
        private bool IsDieTypeSet { get; set; }
        private DieType? _dieType { get; set; }

        /// <summary>
        /// Null means no override. Once SetIsArmor fills it, IsArmor ignores the definition.
        /// </summary>
        bool? _isArmor { get; set;}

		//index is referential to the definition's index
		public int BoxIndex { get { return ChallengeBoxDefinition.BoxIndex; } }

        public bool IsArmor 
        { 
            get 
            {
                if (_isArmor.HasValue)
                {
                    return _isArmor.Value;
                }
                return ChallengeBoxDefinition.IsArmor;    
            }
        }

		//consequences are referential to the definition
		public int ConsequenceWounds { get { return ChallengeBoxDefinition.ConsequenceWounds; } }
		public int ConsequenceTime { get { return ChallengeBoxDefinition.ConsequenceTime; } }
		public int ConsequenceSkulls { get { return ChallengeBoxDefinition.ConsequenceSkulls; } }
        public int ConsequencePoison { get { return ChallengeBoxDefinition.ConsequencePoison; } }

        public bool IsMultiBox { get
                                { 
                                    return ChallengeBoxDefinition.IsMultiBox;
                                }
        }	

        /// <summary>
        /// For a box held by a PerilOption this returns the option's owning peril, so peril option
        /// boxes report the peril as their challenge. It returns null for floor boxes and for any
        /// other owner.
        /// </summary>
        public Challenge OwnerChallenge 
        { 
            get 
            { 
                if (Owner is Challenge)
                {
                    return (Challenge)Owner;
                }
                else if (Owner is PerilOption)
                {
                    return ((PerilOption)Owner).OwnerPeril;
                }
                else
                {
                    return null;
                }
            }
        }
        public DungeonFloor OwnerDungeonFloor 
        { 
            get
            {
                if (Owner is DungeonFloor)
                {
                    return (DungeonFloor)Owner;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Tries the challenge path first and the dungeon floor path second; returns null when the
        /// box belongs to neither.
        /// </summary>
        public Card OwnerCard
        {
            get
            {
                if (OwnerChallenge != null)
                {
                    return OwnerChallenge.OwnerCard;
                }
                if (OwnerDungeonFloor != null)
                {
                    return OwnerDungeonFloor.OwnerDungeonCard;
                }

                return null;
            }
        }

        public ChallengeBoxDefinition ChallengeBoxDefinition
        {
            get
            {
                return _challengeBoxDefinition;
            }
        }

        /// <summary>
        /// True when the definition's value was "X". It reads the definition, so calling
        /// SetBoxValue on this instance does not change it.
        /// </summary>
        public bool HasDynamicBoxValue { get { return !ChallengeBoxDefinition.BoxValue.HasValue; } }

        /// <summary>
        /// Copies the die type and box value from the definition into per-instance state, so later
        /// SetDieType or SetBoxValue calls change only this box.
        /// </summary>
        public ChallengeBox(ChallengeBoxDefinition definition, object owner)
			: base(LocationType.ChallengeBox, owner)
        {
            SetDefinition(definition);
            SetDieType(definition.DieType);
            BoxValue = definition.BoxValue;
            InstanceIdentifier = InstanceIndex++;
        }

        //---------- Logic Methods -----------


        public void SetDefinition(ChallengeBoxDefinition definition)
        {
            _challengeBoxDefinition = definition;
        }

        public override string ToString()
        {
            return string.Format("[ChallengeBox: BoxIndex={0}, DieType={1}, BoxValue={2}, IsArmor={3}, ConsequenceWounds={4}, ConsequenceTime={5}, ConsequenceSkulls={6} IsMultiBox={7}]", 
                BoxIndex, 
                DieType, 
                BoxValue,
                IsArmor, 
                ConsequenceWounds, 
                ConsequenceTime, 
                ConsequenceSkulls,
                IsMultiBox);
        }

        public void SetBoxValue(int? boxValue)
        {
            BoxValue = boxValue;
        }

        public void SetDieType(DieType? dieType)
        {
            _dieType = dieType;
            IsDieTypeSet = true;
        }

        public void SetIsArmor(bool isArmor)
        {
            _isArmor = isArmor;
        }

        /// <summary>
        /// Example: for a Strength box with BoxValue 4, IsStrength() is true, IsStrength(4) is true
        /// and IsStrength(3) is false. A box whose DieType is null ("any") is never Strength.
        /// </summary>
        public bool IsStrength(int? boxValue = null)
        {
            var result = DieType.HasValue && DieType.Value == OneDeckDungeon.Engine.DieType.Strength;

            if (boxValue.HasValue)
            {
                result &= BoxValue.HasValue && BoxValue.Value == boxValue.Value;
            }

            return result;
        }

		public override string ToFriendlyString ()
		{
            var owner = "";

            if (Owner is Challenge)
            {
                var ownerChallenge = Owner as Challenge;
                // Only sibling boxes with the same die type and value are counted, so two
                // identical Strength 4 boxes show as (0) and (1). Boxes owned by a PerilOption
                // take neither branch and get no owner text.
                var index = ownerChallenge.ChallengeBoxes.Where(cbc => (cbc.DieType == DieType) && (cbc.BoxValue == BoxValue)).IndexOf(this);
                owner = " on " + ownerChallenge.Title + " (" + index + ")";
            }
            else if (Owner is DungeonFloor)
            {
                var ownerDungeonFloor = Owner as DungeonFloor;
                owner = " on Floor " + ownerDungeonFloor.FloorNumber;
            }

			return "Challenge Box (" + DieType + " " + BoxValue + ")" + owner;
		}
    }
}

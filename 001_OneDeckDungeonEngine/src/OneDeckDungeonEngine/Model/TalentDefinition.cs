/*
 * Reads a talent from JSON. A talent either points at a skill through "skillIdentifier", in which
 * case its type is Skill and its text comes from that skill's effect, or it names its type in
 * "talentType". An explicit "body" field overrides the text in both cases. The talent also carries
 * green, yellow and red checkbox counts.
 */
using System;

namespace Handelabra.OneDeckDungeon.Engine.Model
{
    public class TalentDefinition : BaseDefinition
    {
        public string Title { get; private set; }
        public TalentType TalentType { get; private set; }
        public SkillDefinition SkillDefinition { get; private set; }
        public string Body { get; private set; }
        public int CheckboxesGreen { get; private set; }
        public int CheckboxesYellow { get; private set; }
        public int CheckboxesRed { get; private set; }

        public TalentDefinition(Boomlagoon.JSON.JSONObject jsonObject) : base(jsonObject)
        {
        }

        public override void LoadJSON(Boomlagoon.JSON.JSONObject jsonObject)
        {
            Identifier = GetString(jsonObject, "identifier");
            Title = GetString(jsonObject, "title");

            SkillDefinition = GetSkillDefinition(jsonObject, "skillIdentifier", true);
            
            if(SkillDefinition != null)
            {
                TalentType = Engine.TalentType.Skill;
                Body = SkillDefinition.EffectDefinition.Body;
            }
            else
            {
                TalentType = GetTalentType(jsonObject, "talentType");
            }
                        
            // Runs after the branch above, so for a skill talent a "body" key replaces the effect
            // text taken from the skill.
            if (jsonObject.ContainsKey("body"))
            {
                Body = GetString(jsonObject, "body");
            }

            CheckboxesGreen = (int)GetInteger(jsonObject, "checkboxesGreen");
            CheckboxesYellow = (int)GetInteger(jsonObject, "checkboxesYellow", true, 0);
            CheckboxesRed = (int)GetInteger(jsonObject, "checkboxesRed", true, 0);
        }

        /// <summary>
        /// Converts the named field to a TalentType by enum name; for example, "Skill" gives
        /// TalentType.Skill. Enum.Parse is case-sensitive here and also accepts numeric strings. A
        /// missing or empty value throws Exception naming this definition's Identifier, which
        /// LoadJSON has already set. An unknown name throws ArgumentException with the offending
        /// JSON attached.
        /// </summary>
        public TalentType GetTalentType(Boomlagoon.JSON.JSONObject jsonObject, string key)
        {
            string value = GetString(jsonObject, key);
            if (value != "" && value != null)
            {
                try
                {
                    object result = Enum.Parse(typeof(TalentType), value);
                    if (result != null)
                    {
                        return (TalentType)result;
                    }
                    else
                    {
                        throw new Exception(Identifier + ": Provided " + value + " could not be converted to an TalentType.");
                    }
                }
                catch (ArgumentException exception)
                {
                    throw new ArgumentException($"The following jsonObject tried to create TalentType {value}, which does not exist in the TalentType enum:\n{jsonObject}\n{exception.Message}");
                }
            }
            else
            {
                throw new Exception(Identifier + " did not provide a talentType.");
            }
        }

        public override string ToString()
        {
            return $"[TalentDefinition: Title={Title}, TalentType={TalentType}, SkillDefinition={SkillDefinition}, Body={Body}, CheckboxesGreen={CheckboxesGreen}, CheckboxesYellow={CheckboxesYellow}, CheckboxesRed={CheckboxesRed}]";
        }
    }
}

/*
 * Defines two types. HeroicFeatDefinition is an effect definition that reads the identifier,
 * title, one-player and two-player body text, a prefix flag and encounter types from JSON.
 * HeroicFeat is the runtime effect built for a hero card. It forwards those values from its
 * definition and creates its own storage Location, where the feat is kept while it is not in use.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using System;


namespace Handelabra.OneDeckDungeon.Engine.Model
{
    public class HeroicFeatDefinition : EffectDefinition
    {
        public string BodyOnePlayer { get; private set; }
        public string BodyTwoPlayers { get; private set; }

        public bool OmitPrefix { get; private set; }
        public IEnumerable<EncounterType> EncounterTypes { get; private set; }

        public HeroicFeatDefinition(JSONObject jsonObject)
            : base(jsonObject)
        {
        }

        /// <summary>
        /// Replaces the whole load without calling base.LoadJSON, so only the fields set here are
        /// filled, Identifier and Title included.
        /// </summary>
        public override void LoadJSON(JSONObject jsonObject)
        {
            Identifier = GetString(jsonObject, "identifier");
            Title = GetString(jsonObject, "title");

            BodyOnePlayer = GetString(jsonObject, "body1P");
            BodyTwoPlayers = GetString(jsonObject, "body2P");

            OmitPrefix = GetBoolean(jsonObject, "omitPrefix", true);
            EncounterTypes = GetArrayEncounterType(jsonObject, "encounterTypes");
        }
    }

    [Serializable]
    public class HeroicFeat : Effect
    {
        /// <summary>
        /// Hard cast, which throws InvalidCastException if the effect holds a definition of another
        /// type.
        /// </summary>
        private HeroicFeatDefinition HeroicFeatDefinition
        {
            get
            {
                return ((HeroicFeatDefinition)EffectDefinition);
            }
        }

        //the storage location is used to store the Heroic Feat when it isn't in use
        public Location Storage { get; private set; }

        /// <summary>
        /// Hard cast of OwnerCard to HeroCard.
        /// </summary>
        public HeroCard HeroCard { get { return (HeroCard)OwnerCard; } }

        public string BodyOnePlayer { get { return HeroicFeatDefinition.BodyOnePlayer; } }
        public string BodyTwoPlayers { get { return HeroicFeatDefinition.BodyTwoPlayers; } }
        public IEnumerable<EncounterType> EncounterTypes { get { return HeroicFeatDefinition.EncounterTypes; } }

        public bool OmitPrefix { get { return HeroicFeatDefinition.OmitPrefix; } }

        public HeroicFeat(HeroicFeatDefinition definition, HeroCard heroCard)
            : base(definition, heroCard, null)
        {
            // Each feat gets its own storage Location, with the feat as its owner.
            Storage = new Location(LocationType.Storage, this);
        }

        public override string ToString()
        {
            return string.Format("[HeroicFeat: Storage={0}, HeroCard={1}, BodyOnePlayer={2}, BodyTwoPlayers={3}]", Storage, HeroCard, BodyOnePlayer, BodyTwoPlayers);
        }
    }
}

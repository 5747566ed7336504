/*
 * Test harness whose four public methods each spawn one die of a given type into the shared
 * DiceBox, at that type's own spawn transform and the box's die scale; Start and Update do
 * nothing.
 */
using Handelabra.OneDeckDungeon.Engine;
using UnityEngine;

namespace Handelabra.OneDeckDungeon.View
{
    public class DiceTest : MonoBehaviour
    {
        /// <summary>
        /// The box and spawn transforms are assigned from outside; the Create methods only read
        /// them.
        /// </summary>
        public DiceBox DiceBox;
        public RectTransform AgilitySpawn;
        public RectTransform StrengthSpawn;
        public RectTransform MagicSpawn;
        public RectTransform HeroicSpawn;

        void Start()
        {

        }

        void Update()
        {

        }

        public void CreateAgilityDie()
        {
            
            this.DiceBox.SpawnDieAt(DieType.Agility, this.AgilitySpawn, this.DiceBox.DieScale);
        }

        public void CreateStrengthDie()
        {
            
            this.DiceBox.SpawnDieAt(DieType.Strength, this.StrengthSpawn, this.DiceBox.DieScale);
        }

        public void CreateHeroicDie()
        {
            
            this.DiceBox.SpawnDieAt(DieType.Heroic, this.HeroicSpawn, this.DiceBox.DieScale);
        }

        public void CreateMagicDie()
        {
            
            this.DiceBox.SpawnDieAt(DieType.Magic, this.MagicSpawn, this.DiceBox.DieScale);
        }
    }
}

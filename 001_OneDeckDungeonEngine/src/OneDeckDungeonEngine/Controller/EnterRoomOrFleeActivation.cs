/*
 * A pending choice for the heroes: enter a room or flee from it. The view records the answer with
 * GiveInfo first, and DoActivation then calls DeactivateAll and runs either EnterRoom or Flee on
 * the room. If DoActivation is called before GiveInfo, it only logs a warning and changes nothing
 * else, so the call order matters.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System.Collections.Generic;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class EnterRoomOrFleeActivation : Activation
    {
        public EncounterCardController RoomToEnter
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays null until GiveInfo is called, so null means the heroes have not answered yet.
        /// GiveInfo can overwrite an earlier answer.
        /// </summary>
        public bool? ShouldEnterRoom
        {
            get;
            private set;
        }

        public EnterRoomOrFleeActivation(GameController gameController, BaseController source, IEnumerable<HeroCardController> decisionMakers, EncounterCardController roomToEnter)
            : base(gameController, source, decisionMakers, null)
        {
            RoomToEnter = roomToEnter;
        }

        public void GiveInfo(bool enterRoom)
        {
            ShouldEnterRoom = enterRoom;
        }

        public override void DoActivation()
        {
            if (ShouldEnterRoom != null)
            {
                // Deactivation happens only once an answer exists and comes before the chosen step
                // runs.
                DeactivateAll();
                if (ShouldEnterRoom == true)
                {
                    EnterRoom(RoomToEnter);
                }
                else
                {
                    Flee(RoomToEnter);
                }
            }
            else
            {
                Log.Warning("View called EnterRoomOrFleeActivation.Proceed() before calling GiveInfo(bool) on whether or not to enter the room.");
            }
        }

        public override string ToFriendlyString()
        {
            return "Approach the challenge or flee: " + RoomToEnter.Title;
        }
    }
}

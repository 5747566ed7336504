/*
 * Finds the controller class for a state by name and builds it by reflection, passing the game
 * controller and the state to its constructor. For example, StateType.OpenDoor gives the type name
 * ending "OpenDoorStateController" in this namespace. A missing class logs a warning. A failure
 * while loading or constructing is caught and logged as an error. An instance that is not a
 * StateController is dropped silently. In all three cases the result is null.
 */
using System;
using Handelabra.OneDeckDungeon;
using Handelabra.OneDeckDungeon.Engine.Model;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
	public class StateControllerFactory
    {
        public static StateController CreateInstance(GameController gameController, State state)
        {
            StateController sc = null;
            
            var className = string.Format("Handelabra.OneDeckDungeon.Engine.Controller.{0}StateController", state.StateType);
            
            try
            {
                // Without an assembly-qualified name, Type.GetType only searches the calling
                // assembly and mscorlib, so controllers must live in this assembly.
                Type type = Type.GetType(className);
                
                if (type != null)
                {
                    var instance = Activator.CreateInstance(type, gameController, state);
                    
                    if (instance != null && instance is StateController)
                    {
                        sc = (StateController)instance;
                    }
                }
                else
                {
                    Log.Warning(string.Format("StateControllerFactory.CreateInstance(): No class exists for {0}StateController.", state.StateType));
                }
            }
            catch (Exception ex)
            {
                Log.Error("Could not load StateController for " + state + ". Message: " + ex.Message);
            }
            
            return sc;
        }
	}
}

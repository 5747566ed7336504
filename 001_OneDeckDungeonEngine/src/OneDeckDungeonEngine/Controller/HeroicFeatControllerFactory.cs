/*
 * Creates the controller for a heroic feat by reflection, looking for a class named after the
 * feat's identifier plus "HeroicFeatController" in the controller namespace. If no such class
 * exists it falls back to a plain HeroicFeatController. Exceptions are logged and swallowed, so
 * callers get null on failure, and also when the type found is not a HeroicFeatController.
 */
using Handelabra.OneDeckDungeon.Engine.Model;
using System;

namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public class HeroicFeatControllerFactory
    {
        public static HeroicFeatController CreateInstance(GameController gameController, HeroicFeat feat)
        {
            HeroicFeatController hfc = null;
            string className = $"Handelabra.OneDeckDungeon.Engine.Controller.{feat.Identifier}HeroicFeatController";
            try
            {
                // With no assembly name, only the calling assembly and the core library are
                // searched.
                Type type = Type.GetType(className);
                if (type != null)
                {
                    // The class found needs a public (GameController, HeroicFeat) constructor;
                    // otherwise the catch logs the error and null is returned.
                    var objHeroicFeatController = Activator.CreateInstance(type, new object[] { gameController, feat });

                    if (objHeroicFeatController != null && objHeroicFeatController is HeroicFeatController)
                    {
                        hfc = (HeroicFeatController)objHeroicFeatController;
                    }
                }
                else
                {
                    Log.Warning("HeroicFeatController.CreateInstance(): No class exists for " + feat.Identifier + "HeroicFeatController... Creating generic class.");
                    hfc = new HeroicFeatController(gameController, feat);
                }
            }
            catch (Exception exp)
            {
                Log.Error("Could not load HeroicFeatController for " + feat + ". Message: " + exp.Message);
            }

            return hfc;
        }
    }
}

/*
 * Exposes the EffectController held by whatever object implements this.
 */
namespace Handelabra.OneDeckDungeon.Engine.Controller
{
    public interface IEffectControllerContainer
    {
        EffectController EffectController 
            { get; }
    }
}

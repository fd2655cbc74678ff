/*
 * Hands out IMetronome instances through Create, so callers never name a concrete type.
 */
namespace MELTAZA.LANLEBEX.Core.Timer
{
    public interface IMetronomeFactory
    {
        IMetronome Create();
    }
}

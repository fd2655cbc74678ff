/*
 * Declares an empty internal class with no state or behavior.
 */
namespace MELTAZA.LANLEBEX.Pnp
{
    internal class PnpCommands
    {
    }
}

/*
 * Radio power codes: off, on, or a query of the current state.
 */
namespace Evvodor.Lanlebex.Commanding.Radio
{
    public enum PowerState : byte
    {
        PowerOff = 0x00,
        PowerOn = 0x01,
        GetState = 0x02,
    }
}

/*
 * GetServiceDateDeviceCommand sends these numeric values as its single parameter byte.
 */
namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    public enum ServiceDate
    {
        LastService = 0,
        NextService = 1,
        InitialOperation = 2,
        Cpo1 = 3,
        Cpo2 = 4
    }
}

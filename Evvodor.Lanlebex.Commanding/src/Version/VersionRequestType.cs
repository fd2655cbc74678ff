/*
 * Byte codes 0 to 3 choosing which version information is requested.
 */
namespace Evvodor.Lanlebex.Commanding.Version
{
    public enum VersionRequestType : byte
    {
        WithoutLeadingV = 0x00,
        WithLeadingV = 0x01,
        Bundle = 0x02,
        Ruleset = 0x03
    }
}

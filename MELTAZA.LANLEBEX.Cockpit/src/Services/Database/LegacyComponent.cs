/*
 * Plain data record for a stored device: a numeric id, device name and address, model, a name and
 * the password as raw bytes.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Services.Database
{
    public class LegacyComponent
    {
        public long Id { get; set; }
        public string DeviceName { get; set; }
        public string DeviceAddress { get; set; }
        public byte[] Password { get; set; }
        public string Model { get; set; }
        public string Name { get; set; }
    }
}

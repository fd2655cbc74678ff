/*
 * Holds a device's sub-devices. Add turns off their own alive and timeout checks and points them
 * at the parent, which drives their state and channel.
 */
using System.Collections.ObjectModel;

namespace MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice
{
    public class VirtualSubDeviceCollection : ObservableCollection<VirtualDevice>
    {
        private readonly VirtualDevice parentDevice;

        public VirtualSubDeviceCollection(VirtualDevice parentDevice)
        {
            this.parentDevice = parentDevice;
        }

        /// <summary>
        /// Hides the base Add, so it only runs when called through this type; adding through a
        /// base-typed reference skips these settings.
        /// </summary>
        public new void Add(VirtualDevice device)
        {
            device.CheckAliveMethod = CheckAliveMethod.None;
            device.AutoDeviceTimeoutDetection = false;
            device.IsSubDevice = true;
            device.ParentDevice = parentDevice;
            base.Add(device);
        }
    }
}

/*
 * Value converter that maps a battery percentage to one of six status-bar battery icons. The
 * constructor loads all six image sources once from the assembly resources into a dictionary keyed
 * by level. Convert only picks an entry from it, and ConvertBack is unsupported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.StandardControls;

namespace MELTAZA.LANLEBEX.Cockpit.Views.StatusBar
{
    public class BatteryLevelToImageConverter : IValueConverter
    {
        /// <summary>
        /// Keys are 0, 20, 40, 60, 80 and 100, and Convert reads only these.
        /// </summary>
        private readonly Dictionary<int, ImageSource> batterySources = new Dictionary<int, ImageSource>();

        public BatteryLevelToImageConverter()
        {
            batterySources.Add(100, Helper.GetImageSourceFromAssembly("Resources.ic_status_battery_100.png", typeof(App)));
            batterySources.Add(80, Helper.GetImageSourceFromAssembly("Resources.ic_status_battery_80.png", typeof(App)));
            batterySources.Add(60, Helper.GetImageSourceFromAssembly("Resources.ic_status_battery_60.png", typeof(App)));
            batterySources.Add(40, Helper.GetImageSourceFromAssembly("Resources.ic_status_battery_40.png", typeof(App)));
            batterySources.Add(20, Helper.GetImageSourceFromAssembly("Resources.ic_status_battery_20.png", typeof(App)));
            batterySources.Add(0, Helper.GetImageSourceFromAssembly("Resources.ic_status_battery_0.png", typeof(App)));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int battery = (int) value;
            // Picks the highest band the value reaches, but the full icon starts at 95. For
            // example, 97 gives 100, 94 gives 80, 39 gives 20, and anything below 20, negatives
            // included, gives 0. The value must be a boxed int, or the cast throws.
            return battery >= 95 ? batterySources[100] : 
                    battery >= 80 ? batterySources[80] : 
                    battery >= 60 ? batterySources[60] : 
                    battery >= 40 ? batterySources[40] : 
                    battery >= 20 ? batterySources[20] : 
                    batterySources[0];
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Registers the Android dispatcher implementation with the shared SimpleIoc container, so that
 * IDispatcherService resolves to it.
 */
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Core.Services;


namespace MELTAZA.LANLEBEX.Core.Droid
{
    public class Initializer
    {
        public static void Init()
        {
            SimpleIoc.Default.Register<IDispatcherService, DispatcherService_Droid>();
        }
    }
}

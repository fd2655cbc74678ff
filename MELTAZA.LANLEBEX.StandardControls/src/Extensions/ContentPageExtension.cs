/*
 * A ContentPage base class that links each page to a layout service fetched lazily through
 * DependencyService. The service's orientation events feed a static Landscape flag, size changes
 * are passed on to the service, and iOS pages get top padding or safe-area insets. The handler is
 * first attached when LayoutService is read, and OnAppearing and OnDisappearing then reattach and
 * detach it. As a result, a hidden page receives no orientation events.
 */
using MELTAZA.LANLEBEX.StandardControls.EventArguments;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Core.Services;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace MELTAZA.LANLEBEX.StandardControls.Extensions
{
    public class ContentPageExtension : ContentPage
    {

        /// <summary>
        /// Static and shared by every page: once any page sees nonzero insets, later calls on any
        /// page turn on the safe area without checking again.
        /// </summary>
        private static bool safeAreaInsetsAlreadyDiscoverd;
        private ILayoutService layoutService;

        public ILayoutService LayoutService
        {
            get
            {
                if (layoutService == null)
                {
                    // If no implementation is registered, the field stays null and the next read
                    // tries to resolve it again.
                    layoutService = DependencyService.Get<ILayoutService>();

                    if (layoutService != null)
                    {
                        layoutService.OrientationDidChange += OnOrientationDidChange;
                    }
                }

                return layoutService;
            }
        }

        public IOBNavigationService NavigationService
        {
            get
            {
                var masterDetail = Xamarin.Forms.Application.Current as MasterDetailApplication;
                return masterDetail?.NavigationService;
            }
        }

        private void OnOrientationDidChange(object sender, OrientationDidChangeEventArgs args)
        {
            DeviceOrientationDidChange(args.Landscape);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (layoutService != null)
            {
                // Removing before adding leaves one subscription, because the handler may already
                // be attached from the first read of LayoutService.
                layoutService.OrientationDidChange -= OnOrientationDidChange;
                layoutService.OrientationDidChange += OnOrientationDidChange;
            }
        }

        protected override void OnDisappearing()
        {
            if (layoutService != null)
            {
                layoutService.OrientationDidChange -= OnOrientationDidChange;
            }

            base.OnDisappearing();
        }

        public virtual void DeviceOrientationDidChange(bool landscape)
        {
            // Landscape is static, so all pages see the orientation that was last reported to any
            // visible page.
            Landscape = landscape;
        }

        public static bool Landscape { get; private set; }

        protected void ChangedSize(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Going through the property resolves the service and subscribes this page if that has
            // not happened yet.
            LayoutService?.SizeAllocated(width, height);
        }

        protected void CalculateiOSTopPadding(bool statusBarHidden = false)
        {
            if (Device.RuntimePlatform != Device.iOS) return;

            try
            {
                int topSize;
                if (safeAreaInsetsAlreadyDiscoverd)
                {
                    On<iOS>().SetUseSafeArea(true);
                    return;
                }

                if (LayoutService?.CheckiOSSystemVersion11 == true)
                {
                    var safeAreaInsets = this.On<iOS>().SafeAreaInsets();

                    // Insets above zero mean the device has a safe area. When both are zero, the
                    // code falls through to the fixed padding.
                    if (safeAreaInsets.Top > 0 || safeAreaInsets.Left > 0)
                    {
                        safeAreaInsetsAlreadyDiscoverd = true;

                        On<iOS>().SetUseSafeArea(true);
                        return;
                    }
                }

                // Without safe-area support, the status bar is covered by 20 units of top padding,
                // or by none when statusBarHidden is true.
                topSize = 20;
                if (statusBarHidden)
                {
                    topSize = 0;
                }

                Padding = new Thickness(0, topSize, 0, 0);
            }
            catch
            {
                //RunningOnUITestnigMode
            }
        }
    }
}

using System;
using MELTAZA.LANLEBEX.StandardControls.EventArguments;

namespace MELTAZA.LANLEBEX.StandardControls.Services
{
    /// <summary>
    /// The platform's screen layout, fetched through DependencyService: orientation changes, page
    /// sizes and the title bar.
    /// </summary>
    public interface ILayoutService
    {
        event EventHandler<OrientationDidChangeEventArgs> OrientationDidChange;

        void SizeAllocated(double width, double height);

        /// <summary>
        /// True on iOS 11 and later, which report safe-area insets.
        /// </summary>
        bool CheckiOSSystemVersion11 { get; }

        void SetTitleBarHidden(bool hidden, bool animated);
    }
}

/*
 * Event data carrying whether the new orientation is landscape (true) or not (false).
 */
using System;

namespace MELTAZA.LANLEBEX.StandardControls.EventArguments
{
    public class OrientationDidChangeEventArgs : EventArgs
    {
        public OrientationDidChangeEventArgs( bool landscape )
        {
            Landscape = landscape;
        }

        public bool Landscape { get; }
    }
}

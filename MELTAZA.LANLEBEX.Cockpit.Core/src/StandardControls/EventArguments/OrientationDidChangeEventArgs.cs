/*
 * Carries one read-only flag telling event handlers whether the new orientation is landscape.
 */
using System;

namespace MELTAZA.LANLEBEX.StandardControls.EventArguments
{
    public class OrientationDidChangeEventArgs : EventArgs
    {
        public OrientationDidChangeEventArgs(bool landscape)
        {
            Landscape = landscape;
        }

        public bool Landscape
        {
            get;
        }
    }
}

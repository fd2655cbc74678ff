using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Camera view recorded by its platform renderer; its ErrorHandler is the signature of the
    /// error events of the media views.
    /// </summary>
    public class OBCameraRecorder : View
    {
        public delegate void ErrorHandler(object sender, Exception e);
    }
}

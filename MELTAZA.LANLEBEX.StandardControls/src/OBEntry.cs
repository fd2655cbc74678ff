using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Entry that reports the end of an edit (the return key) through the event of the platform it
    /// runs on: IosEditFinished on iOS, AndroidEditFinished elsewhere.
    /// </summary>
    public class OBEntry : Entry
    {
        public delegate void IosEditFinishedHandler(object sender);

        public event IosEditFinishedHandler IosEditFinished;
        public event EventHandler AndroidEditFinished;

        public OBEntry()
        {
            Completed += (sender, e) =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                    IosEditFinished?.Invoke(this);
                else
                    AndroidEditFinished?.Invoke(this, EventArgs.Empty);
            };
        }
    }
}

using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Image that is tapped like a button, on a transparent background.
    /// </summary>
    public class OBImageButton : ImageButton
    {
        public OBImageButton()
        {
            BackgroundColor = Color.Transparent;
        }
    }
}

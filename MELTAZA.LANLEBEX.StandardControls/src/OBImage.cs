/*
 * Subclass of the Xamarin.Forms Image that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBImage : Image
    {
    }
}

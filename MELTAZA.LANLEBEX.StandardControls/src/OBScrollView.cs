using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// ScrollView whose platform renderer reports the start and end of a user's scroll to
    /// ParentScrollEventListener.
    /// </summary>
    public class OBScrollView : ScrollView
    {
        public IOBScrollViewEvents ParentScrollEventListener { get; set; }
    }
}

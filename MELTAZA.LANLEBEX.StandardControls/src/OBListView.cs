/*
 * Extends ListView with a single bindable boolean, IsScrollable, which defaults to true and is
 * held through its BindableProperty.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBListView : ListView
    {
        public bool IsScrollable
        {
            get => (bool)GetValue(IsScrollableProperty);
            set => SetValue(IsScrollableProperty, value);
        }

        public static readonly BindableProperty IsScrollableProperty = BindableProperty.Create("IsScrollable", typeof(bool), typeof(OBListView), true);
    }
}

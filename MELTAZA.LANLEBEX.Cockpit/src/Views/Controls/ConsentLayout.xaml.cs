/*
 * Content view whose two tap handlers each flash their tapped control, fading it to 30% opacity
 * and back over about 400 milliseconds.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConsentLayout : ContentView
	{
		public ConsentLayout()
		{
			InitializeComponent();
		}

		private async void TapGestureRecognizerOpenPN_OnTapped(object sender, EventArgs e)
		{
			// Awaiting the first fade makes the fade back start only after it finishes.
			await controlOpenPn.FadeTo(0.3, 200);
			await controlOpenPn.FadeTo(1, 200);
		}

		private async void TapGestureRecognizerShowContent_OnTapped(object sender, EventArgs e)
		{
			await controlShowContent.FadeTo(0.3, 200);
			await controlShowContent.FadeTo(1, 200);
		}
	}
}

/*
 * Extends the Xamarin.Forms WebView with a bindable flag for keeping the vertical scrollbar
 * visible, off by default, and an event that is raised only when OnScrolledToEnd is called.
 */
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty VerticalScrollbarAlwaysVisibleProperty = BindableProperty.Create("VerticalScrollbarAlwaysVisible", typeof(bool), typeof(CustomWebView), false, BindingMode.OneWay);
        public bool VerticalScrollbarAlwaysVisible
		{
            get { return (bool)GetValue(VerticalScrollbarAlwaysVisibleProperty); }
            set { SetValue(VerticalScrollbarAlwaysVisibleProperty, value); }
        }

        public event EventHandler ScrolledToEnd;

        /// <summary>
        /// Public so outside code can signal the end of scrolling; with no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        public virtual void OnScrolledToEnd()
        {
            ScrolledToEnd?.Invoke(this, EventArgs.Empty);
        }
    }
}

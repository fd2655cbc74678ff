/*
 * A content view whose touch callbacks take integer coordinates. They toggle
 * RequestDisallowInterceptTouchEvent and the swipe gesture of the main MasterDetailPage. A touch
 * start sets the flag and disables the gesture, and a touch end reverses both, so the two calls
 * are meant to come in pairs.
 */
using System.Diagnostics;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class TouchView : ContentView
    {

        public static readonly BindableProperty RequestDisallowInterceptTouchEventProperty = BindableProperty.Create(nameof(RequestDisallowInterceptTouchEvent), typeof(bool), typeof(TouchView), false, BindingMode.OneWay);
        public bool RequestDisallowInterceptTouchEvent
        {
            get { return (bool)GetValue(RequestDisallowInterceptTouchEventProperty); }
            set { SetValue(RequestDisallowInterceptTouchEventProperty, value); }
        }

        

        public TouchView()
        {
            Debug.WriteLine("TouchView ctor");
            
        }

        /// <summary>
        /// The cast requires Application.Current.MainPage to be a MasterDetailPage. Any other page
        /// type makes it throw InvalidCastException.
        /// </summary>
        public virtual void OnTouchStarted(int x, int y)
        {
            RequestDisallowInterceptTouchEvent = true;
            ((MasterDetailPage)Application.Current.MainPage).IsGestureEnabled = false;
        }

        public virtual void OnTouchEnded(int x, int y)
        {
            RequestDisallowInterceptTouchEvent = false;
            ((MasterDetailPage)Application.Current.MainPage).IsGestureEnabled = true;
        }

        /// <summary>
        /// Empty here, so movement is ignored unless a subclass overrides this method.
        /// </summary>
        public virtual void OnMoved(int x, int y)
        {
            
        }
    }
}

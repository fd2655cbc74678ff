// Stand-in for Xamarin.Forms' Android activity: it holds the loaded Forms application and hands
// it the activity's life-cycle (start, sleep, resume). The renderer's place is taken by whoever
// reads Application.MainPage (the launcher prints it).
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private bool _paused;

        public Application Application { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            Application = application;
            Application.SetCurrentApplication(application);
            application.SendStart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _paused = true;
            Application?.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_paused)
            {
                _paused = false;
                Application?.SendResume();
            }
        }
    }
}

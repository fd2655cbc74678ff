/*
 * Holds the bindable state of a video view and has no playback logic of its own. FileSource,
 * PlaybackSpeed, LoopPlayback and StretchMode bind one way into the view. IsPlaying and
 * DesiredVideoPosition are two-way. VideoDuration and VideoPosition are OneWayToSource, so values
 * set on the view are pushed back to the bound source. Errors are reported by calling OnError,
 * which raises the Error event.
 */
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBVideoView : View
    {
        
        public enum Stretch {
            Fill,
            Fit
        }

        /// <summary>
        /// The default of minus one second lies outside the range of any real playback position.
        /// Because the binding is TwoWay, a value assigned on the view also flows back to the
        /// source.
        /// </summary>
        public static readonly BindableProperty DesiredVideoPositionProperty = BindableProperty.Create(nameof(DesiredVideoPosition), typeof(TimeSpan), typeof(OBVideoView), TimeSpan.FromSeconds(-1), BindingMode.TwoWay);
        public TimeSpan DesiredVideoPosition
        {
            get { return (TimeSpan)GetValue(DesiredVideoPositionProperty); }
            set { SetValue(DesiredVideoPositionProperty, value); }
        }
        

        public static readonly BindableProperty FileSourceProperty = BindableProperty.Create(nameof(FileSource), typeof(string), typeof(OBVideoView), string.Empty, BindingMode.OneWay);
        public string FileSource
        {
            get { return (string)GetValue(FileSourceProperty); }
            set { SetValue(FileSourceProperty, value); }
        }

        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(OBVideoView), false, BindingMode.TwoWay);
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        public static readonly BindableProperty LoopPlaybackProperty = BindableProperty.Create(nameof(LoopPlayback), typeof(bool), typeof(OBVideoView), false, BindingMode.OneWay);
        public bool LoopPlayback
        {
            get { return (bool)GetValue(LoopPlaybackProperty); }
            set { SetValue(LoopPlaybackProperty, value); }
        }

        /// <summary>
        /// The default of 1.0 is used until a binding or caller sets another speed.
        /// </summary>
        public static readonly BindableProperty PlaybackSpeedProperty = BindableProperty.Create(nameof(PlaybackSpeed), typeof(double), typeof(OBVideoView), 1.0, BindingMode.OneWay);
        public double PlaybackSpeed
        {
            get { return (double)GetValue(PlaybackSpeedProperty); }
            set { SetValue(PlaybackSpeedProperty, value); }
        }

        public static readonly BindableProperty StretchModeProperty = BindableProperty.Create(nameof(StretchMode), typeof(Stretch), typeof(OBVideoView), Stretch.Fill, BindingMode.OneWay);
        public Stretch StretchMode
        {
            get { return (Stretch)GetValue(StretchModeProperty); }
            set { SetValue(StretchModeProperty, value); }
        }

        /// <summary>
        /// With OneWayToSource, assigning VideoDuration on the view updates the bound source, but
        /// changes made at the source never reach the view.
        /// </summary>
        public static readonly BindableProperty VideoDurationProperty = BindableProperty.Create(nameof(VideoDuration), typeof(TimeSpan), typeof(OBVideoView), TimeSpan.FromSeconds(0), BindingMode.OneWayToSource);
        public TimeSpan VideoDuration
        {
            get { return (TimeSpan)GetValue(VideoDurationProperty); }
            set { SetValue(VideoDurationProperty, value); }
        }

        /// <summary>
        /// Like VideoDuration, this pushes values from the view to the source only and starts at
        /// zero.
        /// </summary>
        public static readonly BindableProperty VideoPositionProperty = BindableProperty.Create(nameof(VideoPosition), typeof(TimeSpan), typeof(OBVideoView), TimeSpan.FromMilliseconds(0), BindingMode.OneWayToSource);
        public TimeSpan VideoPosition
        {
            get { return (TimeSpan)GetValue(VideoPositionProperty); }
            set { SetValue(VideoPositionProperty, value); }
        }

        
        public delegate void ErrorHandler(object sender, Exception e);

        /// <summary>
        /// Raised by OnError with this view as sender and the exception as argument.
        /// </summary>
        public event OBCameraRecorder.ErrorHandler Error;

        /// <summary>
        /// This is a plain delegate field, not an event, so assigning it replaces any earlier
        /// action instead of adding to it.
        /// </summary>
        public Action VideoPositionChangedByBindingAction;


        /// <summary>
        /// The null-conditional invoke means that an error with no subscribers is dropped without
        /// being thrown.
        /// </summary>
        public void OnError(Exception exception)
        {
            Error?.Invoke(this, exception);
        }
    }
}

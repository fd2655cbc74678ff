// Stand-in for Android's Intent: an action with its flags, data and extras.
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [System.Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();
        private ActivityFlags _flags;
        private Android.Net.Uri _data;

        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri data)
            : this(action)
        {
            _data = data;
        }

        public string Action { get; }

        public Intent SetFlags(ActivityFlags flags)
        {
            _flags = flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            _data = data;
            return this;
        }

        /// <summary>
        /// Only int and parcelable extras can be put here; Android's Intent takes many more types,
        /// such as strings.
        /// </summary>
        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            _extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) =>
            _extras.TryGetValue(name, out var value) && value is int number ? number : defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) =>
            _extras.TryGetValue(name, out var value) ? value as Java.Lang.Object : null;

        public IParcelable[] GetParcelableArrayExtra(string name) =>
            _extras.TryGetValue(name, out var value) ? value as IParcelable[] : null;

        /// <summary>
        /// Always shows flg, as 0x0 when no flags are set, while Android leaves flg out then.
        /// </summary>
        public override string ToString() =>
            "Intent { act=" + Action + (_data == null ? string.Empty : " dat=" + _data) + " flg=0x" + ((int)_flags).ToString("x") + " }";
    }
}
